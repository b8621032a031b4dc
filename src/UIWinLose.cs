/*
 * A shared win/lose screen. Show needs an "iswin" flag; without it nothing happens. It activates
 * WinGroup or LoseGroup and sets the win or lose clip as background music. The base Show runs only
 * after that, and only when a game state manager exists.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class UIWinLose : UIBase {
        public AudioClip clipWin;
        public AudioClip clipLose;

        protected bool isWin;
        protected bool hasLevelledUp;

        public UIWinLose() : base() { }

        public override void Show(Hashtable param) {
            if(param == null || !param.ContainsKey("iswin")) {
                return;
            }
            this.isWin = (bool) param["iswin"];

            GameObject goWin = Util.Find(this.gameObject, "WinGroup");
            GameObject goLose = Util.Find(this.gameObject, "LoseGroup");
            // Both groups must be found; if either is missing, neither is toggled.
            if(goWin != null && goLose != null) {
                NGUITools.SetActive(goWin, this.isWin);
                NGUITools.SetActive(goLose, !this.isWin);
            }

            AudioMgr am = GetAudioMgr();
            if(am != null) {
                am.SetBGMusic(this.isWin ? this.clipWin : this.clipLose, false);
            }

            GameStateMgr gsm = GameMgr.Instance.GetGameStateMgr();
            if(gsm == null) {
                return;
            }

            base.Show(param);
        }
	}
}
