/*
 * Builds name lookups for the robot attacks and effects-over-time defined on its direct child
 * objects. Start fills both dictionaries, so GetAttack, GetAttackA and GetEOT return null or an
 * empty array until Start has run.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace LORVINEX
{
    public class DataRobotMode : ALTBehaviour
    {
        private Dictionary<string, InfoRobotAttack> attackSet = new Dictionary<string, InfoRobotAttack> ();

        private Dictionary<string, InfoEffectOverTime> eotSet = new Dictionary<string, InfoEffectOverTime> ();

        /// <summary>
        /// Clearing first makes a rebuild start from an empty table. Only direct children are
        /// scanned, since iterating a Transform does not recurse.
        /// </summary>
        void Start ()
        {
            Util.LogDebug ("DataRobotMode:Start");
            attackSet.Clear ();
            eotSet.Clear ();

            foreach (Transform child in transform) {
                DataRobotAttack dra = child.GetComponent<DataRobotAttack> ();
                if (dra != null && dra.info != null) {
                    // With duplicate attack names, the later child replaces the earlier one and a
                    // log line is written.
                    if (attackSet.ContainsKey (dra.info.name)) {
                        attackSet [dra.info.name] = dra.info;
                        Util.Log ("attack set already has this key " + dra.info.name);
                    } else {
                        attackSet.Add (dra.info.name, dra.info);
                    }
                }

                DataEffectOverTime dEOT = child.GetComponent<DataEffectOverTime> ();
                if (dEOT != null && dEOT.info != null) {
                    // Dictionary.Add throws on a duplicate effect name, which stops the scan of
                    // the remaining children.
                    eotSet.Add (dEOT.info.name, dEOT.info);
                }
            }
        }

        public InfoRobotAttack GetAttack (string name)
        {
            if (attackSet.ContainsKey (name))
                return attackSet [name];

            return null;
        }

        /// <summary>
        /// Returns a new array each call, so changing the array leaves attackSet alone. The order
        /// follows the dictionary's enumeration.
        /// </summary>
        public InfoRobotAttack[] GetAttackA ()
        {
            if (attackSet != null) {
                InfoRobotAttack[] ira = new InfoRobotAttack[attackSet.Count];
                attackSet.Values.CopyTo (ira, 0);
                return ira;
            }
            return null;
        }

        public InfoEffectOverTime GetEOT (string name)
        {
            if (eotSet.ContainsKey (name))
                return eotSet [name];

            return null;
        }
    }
}
