using System.Collections.Generic;

namespace LORVINEX
{
	/// <summary>
	/// The platform's console: keeps every line the platform calls log (also sent to the game's log)
	/// and shows the last SHOWN_LINES of them in its label.
	/// </summary>
	public class UIConsoleWindow : UIBase
	{
		private const int SHOWN_LINES = 20;

		public UILabel label;

		private List<string> lines = new List<string>();

		public void Show()
		{
			Show(null);
		}

		public void Log(string s)
		{
			Util.Log(s);
			AddLine(s);
		}

		public void LogWarning(string s)
		{
			Util.LogWarning(s);
			AddLine("warning: " + s);
		}

		private void AddLine(string s)
		{
			lines.Add(s);
			if(label != null)
			{
				int first = System.Math.Max(0, lines.Count - SHOWN_LINES);
				label.text = string.Join("\n", lines.GetRange(first, lines.Count - first).ToArray());
			}
		}
	}
}
