/*
 * Per-attack settings for a kaiju: the attack name, an optional clip override, and robot
 * multipliers for cooldown, damage and heal limited to 0 to 10 in the inspector, plus a tell delay
 * override.
 */
using UnityEngine;
using System;

namespace LORVINEX
{
    [Serializable]
    public class InfoRobotMultiplier
    {
        [Range(0f, 10f)]
        public float multCooldown = 1f;
        [Range(0f, 10f)]
        public float multDamage = 1f;
        [Range(0f, 10f)]
        public float multHeal = 1f;
        /// <summary>
        /// Any negative value keeps the attack's own tell delay.
        /// </summary>
        [Tooltip("Overrides the original tell delay, negative value means it gets the original tell delay")]
        public float tellDelay = -1f;

        /// <summary>
        /// Sets the same neutral values as the field initializers: each multiplier 1 and tell delay
        /// -1.
        /// </summary>
        public InfoRobotMultiplier()
        {
            this.multCooldown = 1f;
            this.multDamage = 1f;
            this.multHeal = 1f;
            this.tellDelay = -1f;
        }
    }

    [Serializable]
    public class InfoKaijuAttack
    {
        public string attackName;
        public InfoClip clipAttackOverride;
        public InfoRobotMultiplier mult;
    }

    public class DataKaijuAttack : MonoBehaviour
    {
        public InfoKaijuAttack info;
    }
}
