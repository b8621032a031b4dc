/*
 * A serializable description of a timed effect, with duration, health, damage, heal and cooldown
 * modifiers and an option to end on hit, plus a component that holds one for editing in the
 * inspector.
 */
using UnityEngine;
using System;

namespace LORVINEX
{
    [Serializable]
    public class InfoEffectOverTime
    {
        public string name = string.Empty;
        public string gameObjectName = string.Empty;
        public float duration = 10f;
        [Range(0f, 3f)]
        public float multHealth = 1f;
        public float addDamage = 0f;
        [Range(0f, 2f)]
        public float multDamageAttack = 1f;
        public float addHeal = 0f;
        [Range(0f, 2f)]
        public float multDamage = 1f;
        public float multCDSpeed = 1f;
        public bool disableOnHit = false;
        
        /// <summary>
        /// Copies every field; string.Copy makes new string instances and throws
        /// ArgumentNullException if a name in src is null.
        /// </summary>
        public InfoEffectOverTime(InfoEffectOverTime src)
        {
            this.name = string.Copy(src.name);
            this.gameObjectName = string.Copy(src.gameObjectName);
            this.duration = src.duration;
            this.multHealth = src.multHealth;
            this.addDamage = src.addDamage;
            this.multDamageAttack = src.multDamageAttack;
            this.addHeal = src.addHeal;
            this.multDamage = src.multDamage;
            this.multCDSpeed = src.multCDSpeed;
            this.disableOnHit = src.disableOnHit;
        }

        /// <summary>
        /// Called from the component's Reset so that resetting it in the editor restores these
        /// defaults.
        /// </summary>
        public void Reset()
        {
            this.name = string.Empty;
            this.gameObjectName = string.Empty;
            this.duration = 10f;
            this.addDamage = 0f;
            this.addHeal = 0f;
            this.multHealth = 1f;
            this.multCDSpeed = 1f;
            this.multDamage = 1f;
            this.disableOnHit = false;
        }
    }

    public class DataEffectOverTime : MonoBehaviour
    {
        public InfoEffectOverTime info;

        /// <summary>
        /// Unity's editor Reset callback; skipped when no info object exists yet.
        /// </summary>
        void Reset()
        {
            if (this.info != null)
                this.info.Reset();
        }
    }
}
