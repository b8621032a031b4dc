/*
 * Shows one of two sprites: Set(true) activates "on" and hides "off", Set(false) does the reverse,
 * and an unassigned sprite is skipped.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIOnOff : ALTBehaviour
    {
        [SerializeField]
        private UISprite on;
        [SerializeField]
        private UISprite off;

        public void Set(bool b)
        {
            if (on != null)
            {
                NGUITools.SetActive(on.gameObject, b);
            }

            if (off != null)
            {
                NGUITools.SetActive(off.gameObject, !b);
            }
        }
    }
}
