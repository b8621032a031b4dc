/*
 * Countdown for the revive offer. Each unpaused frame subtracts the elapsed time from duration and
 * shows it as a whole-second label, a slider fill, or both. When a shown value runs out, it posts
 * UIReviveExpired, pauses itself and refills, so it stays idle until something unpauses it.
 */
using UnityEngine;

namespace LORVINEX
{
    public class UIReviveProgress : ALTBehaviour
    {
        /// <summary>
        /// Added to the remaining time for display, so a 10 s countdown reads 10 on its first frame
        /// (9.98 + 1 truncates to 10).
        /// </summary>
        private const float COUNTDOWN_OFFSET = 1.0f;
        
        public float totalDuration = 10.0f;
        private UISlider slider;

        [Tooltip("If false, will use Text component")]
        public bool useSlider = false;
        [Tooltip("Will be used if useSlider is false")]
        public UILabel countLabel;
        public bool useCountdown = true;

        private float duration;
        private bool isPaused;

        private float countDuration;
        private float sliderDuration;

        void Start()
        {
            slider = gameObject.GetComponent<UISlider>();
            duration = totalDuration;
            // Infinity means "not measured yet", so the expiry test cannot fire for a display mode
            // that is switched off.
            countDuration = float.PositiveInfinity;
            sliderDuration = float.PositiveInfinity;
        }

        void Update()
        {
            if (isPaused)
            {
                return;
            }

            duration -= Time.deltaTime;

            if (countLabel && useCountdown)
            {
                countDuration = duration + COUNTDOWN_OFFSET;
                countLabel.text = ((int) countDuration).ToString();
            }

            if (slider && useSlider)
            {
                slider.value = Mathf.Clamp(duration / totalDuration, 0.0f, 1.0f);
                sliderDuration = slider.value;
            }

            // With the label, this fires once duration drops to 0 or below (for example, -0.01 + 1
            // = 0.99); with the slider, it fires once the clamped fraction reaches 0.
            if (sliderDuration <= 0f || countDuration <= 1f)
            {
                GetNotifyMgr().PostNotify(NotifyType.UIReviveExpired, this);
                isPaused = true;
                ResetValue();
            }
        }

        public void ResetValue()
        {
            duration = totalDuration;
            countDuration = float.PositiveInfinity;
            sliderDuration = float.PositiveInfinity;
        }

        public void ForceDone()
        {
            // The next unpaused Update then reaches the expiry check.
            duration = 0;            
        }

        private void OnValueChange()
        {
        }

        public void Pause()
        {
            isPaused = true;
        }

        public void Unpause()
        {
            isPaused = false;
        }

        public bool IsPaused()
        {
            return isPaused;
        }
    }
}
