/*
 * Wraps a store resource entry for the inventory UI, keeping its IAP id and type and tracking
 * whether it is selected.
 */
using UnityEngine;
using System;

namespace LORVINEX
{
    public class DataInventoryItem
    {
        #region Controller additions
        public bool isSelected;
        #endregion

        #region DataInventoryItem fields and methods
        private string iapID;
        private ResourcesStore.Info resourceInfo;
        private ResourcesStore.Type type;

        public DataInventoryItem(ResourcesStore.Info res)
        {
            // A null entry throws UnityException, so every instance that is built has resourceInfo
            // set.
            if (res != null)
            {
                resourceInfo = res;
                iapID = res.idIAP;
                type = res.type;
                isSelected = false;
            }
            else {
                throw new UnityException();
            }
        }

        public string GetIAPID()
        {
            // "?? null" returns the same value, so this is null whenever the entry's idIAP was
            // null.
            return iapID ?? null;
        }

        public ResourcesStore.Info GetItemInfo()
        {
            return resourceInfo ?? null;
        }

        public ResourcesStore.Type GetItemType()
        {
            return type;
        }

        public bool IsCurrentlySelected()
        {
            return isSelected;
        }
        #endregion
    }
}
