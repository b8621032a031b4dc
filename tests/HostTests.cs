using System;
using System.IO;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The boot scene the host builds, driven through the host's own commands.</summary>
	public class HostTests : IDisposable
	{
		readonly string oldPath = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
		readonly string dataDir = Path.Combine(Path.GetTempPath(), "lorvinex-host-" + Guid.NewGuid().ToString("N"));

		public HostTests()
		{
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataDir);
			Engine.Reset();
		}

		public void Dispose()
		{
			Engine.Reset();
			Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", oldPath);
			if (Directory.Exists(dataDir)) Directory.Delete(dataDir, true);
		}

		[Fact]
		public void BootShowsTheWorldMap()
		{
			Scene.Build();
			string shown = string.Empty;
			for (int i = 0; i < 300 && !shown.Contains("show UIWorldMap:"); i++)
			{
				Commands.Run("frames 1");
				shown = Commands.Run("show");
			}
			Assert.Contains("show UIWorldMap:", shown);
			Assert.Empty(Engine.Exceptions);
		}
	}
}
