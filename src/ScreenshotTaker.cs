using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Keeps the screenshot shown on the stage summary: a blank screen-sized texture, as nothing
	/// is rendered.
	/// </summary>
	public class ScreenshotTaker : MonoBehaviour
	{
		private Texture2D screenshot;

		public Texture2D GetScreenshotTexture()
		{
			if (screenshot == null)
			{
				screenshot = new Texture2D(Screen.width, Screen.height);
			}
			return screenshot;
		}
	}
}
