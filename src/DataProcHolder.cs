/*
 * Holds the inspector data for procedurally built runs. DataProcHolder carries the display text,
 * level, theme and city of a run, plus a list of prefabs. GetData looks up a prefab by index and
 * returns its DataProcSections component. That component holds the music, plane and ordered
 * InfoProcPart segments, which GetPart serves by index. Each part gives a length, spacing range,
 * difficulty range and obstacle names.
 */
#region

using System;

using UnityEngine;

#endregion

namespace LORVINEX
{
    public class DataProcHolder : ALTBehaviour
    {
        [Header ("Name and description")]
        [SerializeField]
        string
            locName;

        [SerializeField]
        string
            locDesc;

        public string
            icon;

        public UIAtlas
            iconAtlas;

        [Header ("Run level data")]
        public int
            playerLevel;

        public string
            theme;

        public WorldCity
            city;

        [Header ("Data")]
        public GameObject[] dataSet;
        /// <summary>
        /// Defaults to true.
        /// </summary>
        public bool repeatFirst = true;

        public string GetLocName ()
        {
            return Util.GetLoc (locName);
        }

        public string GetLocDesc ()
        {
            return Util.GetLoc (locDesc);
        }

        /// <summary>
        /// Returns null when the index is past the end, when the slot is empty, or when the prefab
        /// lacks a DataProcSections component.
        /// </summary>
        public DataProcSections GetData (int index)
        {
            if (index >= dataSet.Length)
                return null;

            Util.Log ("DataProcHolder index in bounds");
            GameObject go = dataSet [index];
            if (go == null)
                return null;

            Util.Log ("DataProcHolder game object exists");
            DataProcSections ret = go.GetComponent<DataProcSections> ();
            if (ret != null) {
                Util.Log ("Found DataProcSections");
            }
            return ret;
        }
    }

    [Serializable]
    public class InfoProcPart
    {
        public int
            length;

        public bool auto = false;

        [Tooltip ("Difficulty will increase with distance. Ex: diffIncDist = 100, difficulty will add +1 for both min and max every 100m")]
        public int diffIncDist; // +1 for both min and max every diffIncDist

        [Multiline (6)]
        public string obstacleNames;

        /// <summary>
        /// Defaults to a spacing range from 20 to 100.
        /// </summary>
        public MinMaxF space = new MinMaxF (20, 100);

        [Header ("Auto Settings")]
        public MinMaxF diffMinMax = new MinMaxF (0, 1);

        [Header ("Manual Settings")]
        public bool random = true;
    }

    public class DataProcSections : ALTBehaviour
    {
        public RunnerPlane plane;
        public AudioClip bgMusic;
        public InfoProcPart[] parts;

        [Tooltip ("Prefs name that tells if this sections data will be ignored")]
        public string
            prefsIgnoreFlag = string.Empty;

        public int
            minPowerUpSpace = 150;

        public int
            minHazardSpace = 150;

        /// <summary>
        /// Both bounds are checked, so any index outside 0 to parts.Length - 1 gives null rather
        /// than throwing.
        /// </summary>
        public InfoProcPart GetPart (int index)
        {
            if (index < 0)
                return null;

            if (index >= parts.Length)
                return null;

            return parts [index];
        }
    }
}
