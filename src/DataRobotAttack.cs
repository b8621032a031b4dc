/*
 * Describes robot attacks and reads their derived values: localized name and description, level,
 * colour name, and damage or heal taken from ranges. Ownership is saved through GameMgr's UDM
 * store, keyed by the attack name. DataRobotAttack wraps one InfoRobotAttack on a GameObject and,
 * in Awake, collects the AttackStep components found under it into info.attackSteps.
 */
#region

using System;
using System.Collections.Generic;

using UnityEngine;

#endregion

namespace LORVINEX
{
    /// <summary>
    /// One band of a damage or heal table: the damage value applies when the range factor falls
    /// between min and max, both ends included.
    /// </summary>
    [Serializable]
    public class InfoDamageRange
    {
        public int damage;
        public float min;
        public float max;

        public InfoDamageRange ()
        {
        }
    }

    [Serializable]
    public class InfoRobotAttack
    {
        public string name;
        public string nameLocalized;
        public string code;
        public string addEffect;
        public string icon;
        public string animName;
        public string otherDescription;

        public RobotAttackType behaviour;
        public RobotAttackColor color;

        public int count;

        [Space (10)]
        public float baseCooldown;

        public float baseDamage;

        public float baseHeal;

        [Space (10)]
        public bool targetSelf;

        public bool dashForward;
        public bool interrupt;
        public bool hideInLoadout;

        [Tooltip ("set to zero if there is no tell")]
        public float tellDelay;

        public InfoClip clipStart;
        public InfoClip clipTell;
        public InfoClip clipAttack;
        public InfoClip clipDashForward;
        public InfoClip clipDashBackward;

        [Space (10)]
        public List<InfoDamageRange>
        infoDamageRange = new List<InfoDamageRange> ();

        public List<InfoDamageRange>
        infoHealRange = new List<InfoDamageRange> ();

        [HideInInspector]
        public AttackStep[] attackSteps;

        public string GetFormattedName ()
        {
            return Util.GetLoc (nameLocalized);
        }

        public string GetFormattedCooldown ()
        {
            return Util.GetLocReplace ("UIRobot/Attack_Cooldown", baseCooldown.ToString ());
        }

        /// <summary>
        /// Only the last character of name is parsed. "_AttackSPunch1" gives 1, and a name ending
        /// in "12" gives 2.
        /// </summary>
        public int GetLevel ()
        {
            string n = name.Substring (name.Length - 1);
            return System.Convert.ToInt32 (n);
        }

        /// <summary>
        /// Joins the parts that apply with ", ". With baseDamage 10, baseHeal 0 and interrupt true,
        /// you get the damage text followed by ", " and the counter text. If no part applies, the
        /// result is an empty string.
        /// </summary>
        public string GetFormattedDesc ()
        {
            string ret = string.Empty;
            bool hasPrevious = false;
            string separator = ", ";

            if (baseDamage > 0) {
                ret = Util.GetLocReplace ("UIRobot/Attack_Damage", baseDamage.ToString ());
                hasPrevious = true;
            }

            if (baseHeal > 0) {
                if (hasPrevious)
                    ret += separator;

                ret += Util.GetLocReplace ("UIRobot/Attack_Heal", baseHeal.ToString ());
                hasPrevious = true;
            }

            if (interrupt) {
                if (hasPrevious)
                    ret += separator;

                ret += Util.GetLoc ("UIStoreRobot/Skill_Counter_Desc");
                hasPrevious = true;
            }

            if (!string.IsNullOrEmpty (otherDescription)) {
                if (hasPrevious)
                    ret += separator;

                ret += Util.GetLoc (otherDescription);
                hasPrevious = true;
            }
            return ret;
        }

        /// <summary>
        /// Scans the list in order and returns the first match. Where ranges overlap, the earlier
        /// entry wins, and a factor outside every range gives 0.
        /// </summary>
        public int GetRangeValue (List<InfoDamageRange> idrList, float rangeFactor)
        {
            foreach (var idr in idrList) {
                if (rangeFactor >= idr.min &&
                    rangeFactor <= idr.max) {
                    return idr.damage;
                }
            }
            return 0;
        }

        public string GetColorString ()
        {
            switch (this.color) {
            case RobotAttackColor.Red:
                return "Red";

            case RobotAttackColor.Green:
                return "Green";

            case RobotAttackColor.Blue:
                return "Blue";

            case RobotAttackColor.Yellow:
                return "Yellow";

            case RobotAttackColor.Pink:
                return "Pink";

            default:
                return string.Empty;
            }
        }

        /// <summary>
        /// A missing key and a stored 0 both count as not owned, and any nonzero value counts as
        /// owned.
        /// </summary>
        public bool IsOwnedByPlayer ()
        {
            if (!GameMgr.GetUDM ().HasKey (GetPrefsKey ()))
                return false;

            return GameMgr.GetUDM ().GetInt (GetPrefsKey (), 0) == 0 ? false : true;
        }

        public void SetOwnedByPlayer (bool isOwned)
        {
            GameMgr.GetUDM ().SetInt (GetPrefsKey (), isOwned ? 1 : 0);
        }

        /// <summary>
        /// The key is the attack name itself, so attacks with the same name share one ownership
        /// flag.
        /// </summary>
        public string GetPrefsKey ()
        {
            return name;
        }
    }

    /// <summary>
    /// Class for holding an Attack
    /// </summary>
    public class DataRobotAttack : ALTBehaviour
    {
        public InfoRobotAttack info;

        void Awake ()
        {
            // GetComponentsInChildren also includes components on this GameObject itself.
            info.attackSteps = GetComponentsInChildren<AttackStep> ();
        }
    }
}
