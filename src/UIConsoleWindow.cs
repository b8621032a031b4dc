using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The platform's debug console: its lines go to the log.
	/// </summary>
	public class UIConsoleWindow : MonoBehaviour
	{
		public void Show()
		{
			gameObject.SetActive(true);
		}

		public void Log(string s)
		{
			Util.Log(s);
		}

		public void LogWarning(string s)
		{
			Util.LogWarning(s);
		}
	}
}
