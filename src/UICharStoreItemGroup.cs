/*
 * Looks up a store item under this group by its iapID, inactive items included.
 */
using UnityEngine;

namespace LORVINEX
{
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
			// Null when no item has that id; with repeated ids the first one found wins.
			return null;
		}
	}
}
