using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Shows the items under it, seen through the hero sprite camera: InitDisplay fills it with its
	/// items, OnHide empties it and clears the selection.
	/// </summary>
	public class UICharStoreItemDisplay : MonoBehaviour
	{
		public void InitDisplay(Camera cam)
		{
			foreach (UICharStoreItem item in GetComponentsInChildren<UICharStoreItem>(true))
			{
				NGUITools.SetActive(item.gameObject, true);
			}
		}

		public void InitFirstItem()
		{
			UICharStoreItem[] items = GetComponentsInChildren<UICharStoreItem>(true);
			if (items.Length > 0)
			{
				items[0].SelectItem();
			}
		}

		public void OnHide()
		{
			foreach (UICharStoreItem item in GetComponentsInChildren<UICharStoreItem>(true))
			{
				item.SetSelected(false);
				NGUITools.SetActive(item.gameObject, false);
			}
		}
	}
}
