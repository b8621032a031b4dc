/*
 * A button for one comic entry. SetLock toggles the lock overlay, the UIButton's enabled flag and
 * the thumbnail tint, and a click on an unlocked button posts ComicSelected. Start records the
 * thumbnail's first colour so unlocking can restore it.
 */
using System.Collections;
using UnityEngine;
using LORVINEX;

namespace LORVINEX
{
    public class DataComicBtn : ALTBehaviour
    {
        public GameObject selectedGO;
        public GameObject lockedGO;
        public GameObject thumbnailSprite;

        public DataComics.Info info;

        bool isUnlocked = false;

        Color darkGrey = new Color(0.25f, 0.25f, 0.25f);
        Color originalColor = new Color(1f, 1f, 1f);

        // Use this for initialization
        void Start()
        {
            if (this.thumbnailSprite == null)
                return;

            UISprite sprite = this.thumbnailSprite.GetComponent<UISprite>();
            if(sprite != null)
                this.originalColor = sprite.color;
        }

        public void OnClick()
        {
            if (this.GetNotifyMgr() == null || this.info == null)
                return;

            if (this.isUnlocked == false)
                return;

            Hashtable n = new Hashtable();
            // Posts with this button as the sender and an empty hashtable, so listeners must read
            // the comic info from the sender.
            this.GetNotifyMgr().PostNotify(LORVINEX.NotifyType.ComicSelected, this, n);
        }

        public void SetLock(bool isUnlocked)
        {
            this.isUnlocked = isUnlocked;
            if (this.lockedGO != null)
                this.lockedGO.SetActive(!isUnlocked);

            // Without a UIButton, only the flag and the lock overlay change; the thumbnail tint is
            // left as it is.
            UIButton btn = this.gameObject.GetComponent<UIButton>();
            if (btn == null)
                return;

            btn.isEnabled = isUnlocked;

            if (this.thumbnailSprite == null)
                return;

            UISprite sprite = this.thumbnailSprite.GetComponent<UISprite>();
            if (sprite == null)
                return;

            if (isUnlocked)
                sprite.color = this.originalColor;
            else
                sprite.color = this.darkGrey;
        }
    }
}
