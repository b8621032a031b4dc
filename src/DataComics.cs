/*
 * An asset listing comics. Each Info holds localization keys for the title and summary, thumbnail
 * paths and an optional unlock level for legacy players.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
    public class DataComics : ScriptableObject
    {
        [Serializable]
        public class Info
        {
            const string KEY_SUFFIX = "_Comic";

            public int index;
            public string locTitle;
            public string locSummary;

            public string previewThumbnailPath;
            public string btnThumbnailPath;

            [Tooltip("level a player unlocks a comic; for legacy players")]
            public int playerLevel = -1;

            public string GetLocName()
            {
                return LORVINEX.Util.GetLoc(this.locTitle);
            }
            public string GetLocDesc()
            {
                return LORVINEX.Util.GetLoc(this.locSummary);
            }
            /// <summary>
            /// The key is locTitle with spaces removed plus "_Comic"; for example "My Comic" gives
            /// "MyComic_Comic".
            /// </summary>
            public string GetKey()
            {
                return this.locTitle.Replace(" ", string.Empty) + KEY_SUFFIX;
            }
        }

        public List<Info> itemSet = new List<Info>();
    }
}
