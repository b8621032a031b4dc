/*
 * A tooltip that takes its text from the "label" show parameter and hides on the first touch or
 * key press after minDelay seconds.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class UITooltip : UIBase {
        public UILabel label;
        public float minDelay = 0.5f;

        //Counter used to prevent premature tap closing of tooltip
        private Counter delay = new Counter(0.5f);

        public UITooltip() : base() { }

        public override void Show(Hashtable param) {
            base.Show(param);
            // The counter is set and reset on each Show, so every opening waits the full minDelay
            // before a tap can close it.
            delay.SetLimit(minDelay);
            delay.Reset();
            if(this.label != null && param != null) {
                if(param.ContainsKey("label")) {
                    this.label.text = (string) param["label"];
                }
            }
        }

        void Update() {
            delay.Update(Time.deltaTime);
            if(!delay.IsReady()) {
                return;
            }
            if(Input.touchCount > 0 || Input.anyKey) {
                Hide();
            }
        }
	}
}
