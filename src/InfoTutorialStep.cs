using System;

namespace LORVINEX
{
	/// <summary>
	/// One tutorial step as UITutorial shows it: labels are localisation terms, overlayFocus is the
	/// name of the object to highlight and focusDepth its widget depth.
	/// </summary>
	[Serializable]
	public class InfoTutorialStep
	{
		public string uiGroup;
		public string uiLabel1;
		public string uiLabel2;
		public bool hasOverlay;
		public string overlayFocus;
		public int focusDepth;
	}
}
