using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Shows the items under it, seen through the hero sprite camera.
	/// </summary>
	public class UICharStoreItemDisplay : MonoBehaviour
	{
		private Camera displayCamera;

		public void InitDisplay(Camera cam)
		{
			displayCamera = cam;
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
				item.selected = false;
			}
		}
	}
}
