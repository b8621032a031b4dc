using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// One item of the character store, by its store id. Selecting it deselects the others of its
	/// group.
	/// </summary>
	public class UICharStoreItem : MonoBehaviour
	{
		public string iapID;
		public bool selected;

		public void SelectItem()
		{
			UICharStoreItemGroup group = gameObject.GetComponentInParent<UICharStoreItemGroup>();
			if (group != null)
			{
				foreach (UICharStoreItem item in group.GetComponentsInChildren<UICharStoreItem>(true))
				{
					item.selected = false;
				}
			}
			selected = true;
		}
	}
}
