using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One item of the character store, by its store id. Selecting it deselects the others of its
	/// group; selectedMark shows while it is selected.
	/// </summary>
	public class UICharStoreItem : MonoBehaviour
	{
		public string iapID;
		public GameObject selectedMark;

		public void SelectItem()
		{
			UICharStoreItemGroup group = gameObject.GetComponentInParent<UICharStoreItemGroup>();
			if (group != null)
			{
				foreach (UICharStoreItem item in group.GetComponentsInChildren<UICharStoreItem>(true))
				{
					item.SetSelected(false);
				}
			}
			SetSelected(true);
		}

		public void SetSelected(bool on)
		{
			if (selectedMark != null)
			{
				NGUITools.SetActive(selectedMark, on);
			}
		}
	}
}
