using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// A tab's group of character store items.
	/// </summary>
	public class UICharStoreItemGroup : MonoBehaviour
	{
		public UICharStoreItem GetItemInGroup(string iapID)
		{
			foreach (UICharStoreItem item in GetComponentsInChildren<UICharStoreItem>(true))
			{
				if (item.iapID == iapID)
				{
					return item;
				}
			}
			return null;
		}
	}
}
