/*
 * Keeps two build profiles, dev and lantevia, each with a bundle identifier, icon, version string
 * and version code. Every getter has an overload without a Config argument, which reads the dev
 * profile.
 */
using System;
using UnityEngine;
using LORVINEX;

namespace LORVINEX
{
    /// <summary>
    /// Class for holding ScriptableObject data
    /// </summary>
    public class DataPlayerSettings : ScriptableObject
    {
        [Serializable]
        public class Setting
        {
            public string bundleIdentifier;
            public Texture2D icon;
            public string version;
            public int versionCode;
        }

        public Setting dev;
        public Setting lantevia;

        /// <summary>
        /// Returns "version - versionCode" for the dev profile.
        /// </summary>
        public string GetVersionLong ()
        {
            return GetVersionLong (Config.Dev);
        }

        /// <summary>
        /// Any Config other than Lantevia falls back to the dev setting. Example output: version
        /// "1.2" with versionCode 12 gives "1.2 - 12".
        /// </summary>
        public string GetVersionLong (Config c)
        {
            if (c == Config.Lantevia)
                return lantevia.version + " - " + lantevia.versionCode.ToString ();

            return dev.version + " - " + dev.versionCode.ToString ();
        }

        public string GetVersion ()
        {
            return GetVersion (Config.Dev);
        }

        /// <summary>
        /// As with the other getters, only Config.Lantevia selects the lantevia profile, and every
        /// other value reads dev.
        /// </summary>
        public string GetVersion (Config c)
        {
            if (c == Config.Lantevia)
                return lantevia.version;

            return dev.version;
        }

        public int GetVersionCode ()
        {
            return GetVersionCode (Config.Dev);
        }

        public int GetVersionCode (Config c)
        {
            if (c == Config.Lantevia)
                return lantevia.versionCode;

            return dev.versionCode;
        }

        public string GetBundleIdentifier ()
        {
            return GetBundleIdentifier (Config.Dev);
        }

        public string GetBundleIdentifier (Config c)
        {
            if (c == Config.Lantevia)
                return lantevia.bundleIdentifier;

            return dev.bundleIdentifier;
        }
    }
}
