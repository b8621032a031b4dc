/*
 * Posts its text as a RunTutorialText notification when a CurrentSectionChanged event names this
 * GameObject. It listens only while enabled.
 */
namespace LORVINEX
{

	using System.Collections;

	using UnityEngine;

		
	public class SectionTutorialText : ALTBehaviour
	{
		public string text;

		public void OnSectionChanged(Notify n)
		{
			if (n == null || n.data == null) {
				return;
			}
			
			// Sections other than this one, and notifications without a gameobject entry, are
			// ignored.
			if (n.data.Contains("gameobject") == false) {
				return;
			}
			
			GameObject changedGO = (GameObject)n.data["gameobject"];
			if (changedGO == gameObject) {

				Hashtable param = new Hashtable();
				param.Add("name", text);
				GetNotifyMgr().PostNotify(NotifyType.RunTutorialText, this, param);
			}
		}
		
		
		void OnEnable()
		{
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				nm.AddListener(NotifyType.CurrentSectionChanged, OnSectionChanged);
			}
		}
		
		
		void OnDisable()
		{
			NotifyMgr nm = GetNotifyMgr();
			if (nm != null) {
				nm.RemoveListener(NotifyType.CurrentSectionChanged, OnSectionChanged);
			}
		}
	}
}
