/*
 * Shows one tutorial step. Show activates the child group named by the step and fills Label1 and
 * Label2 with localized text. It can also turn on the "Background" overlay and draw a named scene
 * widget in front of it, by reparenting that widget under this UI and giving it the step's focus
 * depth. Hide calls DisableOverlay, which restores the depth and parent that EnableOverlay saved.
 * Update keeps the focused button enabled while time is stopped.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
    public class UITutorial : UIBase
    {
        /// <summary>
        /// Name of the overlay child, searched under this UI's own object.
        /// </summary>
        private const string OVERLAY = "Background";

        GameObject findRoot;    //Root used to find the tutorial labels -- it doesn't have to be active!
        InfoTutorialStep info;
        UIWidget overlayFocus;
        /// <summary>
        /// Depth the focus widget had before the overlay changed it; restored by DisableOverlay.
        /// </summary>
        int defaultDepth;

        GameObject overlay;

        UIButton overlayFocusButton;
        Transform overlayParentOrig;
        bool isSpecial;

        public UITutorial() : base() { }

        /// <summary>
        /// When time is stopped and a focus button exists, re-enables it each frame, so the focused
        /// button stays usable while the game is paused.
        /// </summary>
        void Update() {
            if(this.overlayFocusButton == null || Time.timeScale > 0)
            { return; }

            if(overlayFocusButton.isEnabled == false) { overlayFocusButton.isEnabled = true; }
        }

        public override void Show(Hashtable param) {
            base.Show(param);

            if(param == null) {
                return;
            }

            if(!param.ContainsKey("tutorial")) {
                return;
            }

            this.info = (InfoTutorialStep) param["tutorial"];
            if(this.info == null) {
                return;
            }

            Util.Log("UITutorial::Show");

            GameObject foundGO = null;
            // Every direct child is toggled, and only the one named by uiGroup stays on; if
            // several share that name, the last becomes findRoot.
            foreach(Transform child in this.transform) {
                if(child.gameObject.name == this.info.uiGroup) {
                    NGUITools.SetActive(child.gameObject, true);
                    foundGO = child.gameObject;
                }
                else {
                    NGUITools.SetActive(child.gameObject, false);
                }
            }

            //Use found tutorial game object as root or else use current object as root
            this.findRoot = foundGO != null ? foundGO : this.gameObject;

            if(!string.IsNullOrEmpty(this.info.uiLabel1)) {
                GameObject go = Util.Find(this.findRoot, "Label1");
                SetLabel(go, this.info.uiLabel1);
            }
            if(!string.IsNullOrEmpty(this.info.uiLabel2)) {
                GameObject go = Util.Find(this.findRoot, "Label2");
                SetLabel(go, this.info.uiLabel2);
            }

            EnableOverlay();
        }

        public override void Hide() {
            DisableOverlay();
            base.Hide();
        }

        void EnableOverlay() {
            // A focus from an earlier step must not be re-enabled or restored by this one.
            this.overlayFocus = null;
            this.overlayFocusButton = null;
            if(!this.info.hasOverlay || this.findRoot == null) {
                return;
            }

            this.overlay = Util.Find(this.gameObject, OVERLAY);
            if(this.overlay == null) {
                return;
            }
            Util.LogDebug("overlay found!");
            this.overlay.SetActive(true);

            if(string.IsNullOrEmpty(this.info.overlayFocus)) {
                return;
            }
            // GameObject.Find searches the whole scene and finds only active objects, so an
            // inactive focus target ends the setup here.
            GameObject focus = GameObject.Find(this.info.overlayFocus);
            if(focus == null) {
                return;
            }
            
            //Pop the overlay focus to the front
            this.overlayFocus = focus.GetComponent<UIWidget>();
            Util.LogDebug("overlay focus: " + this.overlayFocus);
            if(this.overlayFocus == null) {
                return;
            }

            this.overlayFocusButton = this.overlayFocus.gameObject.GetComponent<UIButton>();
            // Depth and parent are saved before they change, so DisableOverlay can put them back.
            this.defaultDepth = this.overlayFocus.depth;
            this.overlayParentOrig = this.overlayFocus.transform.parent;

            //Reparent overlay focus to overlay
            this.overlayFocus.transform.parent = this.gameObject.transform;

            //Set depth of overlay focus
            this.overlayFocus.depth = this.info.focusDepth;

            //Tell NGUI that the object has changed
            NGUITools.SetActive(this.overlayFocus.gameObject, false);
            NGUITools.SetActive(this.overlayFocus.gameObject, true);

            // A TutorialRobotDone value other than 1 (1 when absent), or the revive tutorial,
            // marks the step special. The focus then returns to its original parent at once,
            // keeping only the new depth, and DisableOverlay leaves the parent alone.
            isSpecial = this.GetUserDataMgr().GetInt("TutorialRobotDone", 1) != 1 ||
                     this.GetTutorialMgr().currentTutorialName == "_DataRunReviveTutorial";
            if(isSpecial) {
                this.overlayFocus.transform.parent = this.overlayParentOrig;
            }
        }

        void DisableOverlay() {
            // A Hide before any step was shown finds info null and changes nothing.
            if(this.info == null || this.overlay == null) {
                return;
            }
            if(!this.info.hasOverlay || this.overlay == null) {
                return;
            }
            this.overlay.SetActive(false);

            // Without a focus widget, only the overlay is turned off.
            if(this.overlayFocus == null) {
                return;
            }

            if (!isSpecial) {
                this.overlayFocus.transform.parent = this.overlayParentOrig;
            }
            this.overlayFocus.depth = this.defaultDepth;
            
            NGUITools.SetActive(this.overlayFocus.gameObject, false);
            NGUITools.SetActive(this.overlayFocus.gameObject, true);
        }

        /// <summary>
        /// Sets the localized text from Util.GetLoc; a missing object or UILabel is skipped without
        /// error.
        /// </summary>
        void SetLabel(GameObject go, string text) {
            if(go == null) {
                return;
            }

            UILabel label = go.GetComponent<UILabel>();
            if(label == null) {
                return;
            }

            label.text = Util.GetLoc(text);
        }
    }
}
