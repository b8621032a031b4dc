/*
 * Counts down the time allowed in the sky mode and shows the remaining share on a UISlider. A
 * RunPlayerChanged notification for Sky reads the limit from its RunnerSky, resets the count and
 * moves the bar on screen; one for Data moves the bar off screen and stops counting. While
 * counting and not paused, each frame saves the remaining time as RunVehicleCurrDuration.
 * VehicleEndReached is posted once when the time reaches zero.
 */
using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	public class UIVehicleTimer : ALTBehaviour {
        private UserDataMgr udm;
        private NotifyMgr nm;
        private float currentTime;
        /// <summary>
        /// The default limit in seconds, replaced by RunnerSky.timeLimit when sky mode starts.
        /// </summary>
        private float vehicleTimeLimit = 10.0f;
        
        private UISlider timerBar;
        private Vector3 origPosition;
        /// <summary>
        /// The bar is hidden by moving it here rather than deactivating it, so Update and the
        /// listeners keep running.
        /// </summary>
        private readonly Vector3 OFF_SCREEN = new Vector3(-1080.0f, -1920.0f, 0.0f);

        private bool isPaused = false;
        private bool hasNotifiedDone = false;
        private bool isInVehicleMode = false;
	
        public UIVehicleTimer() : base() { }

        /// <summary>
        /// If either manager is missing, the setup stops early, leaving timerBar null and
        /// origPosition at Vector3.zero.
        /// </summary>
        void Awake() {
            this.udm = GetUserDataMgr();
            this.nm = GetNotifyMgr();
            if(this.udm == null || this.nm == null) {
                return;
            }

            this.timerBar = this.GetComponent<UISlider>();
            if(this.timerBar == null) {
                Util.LogWarning("timerBar for vehicle timer not found");
            }

            this.origPosition = this.transform.position;
            this.transform.position = OFF_SCREEN;
        }

        void OnEnable() {
            AddListeners();
            ResetValues();
            Util.Log("uivehicletimer onenable");
        }

        void OnDisable() {
            RemoveListeners();
            this.transform.position = OFF_SCREEN;
            Util.Log("uivehicletimer ondisable");
        }

        void Update() {
            if(this.isPaused) {
                return;
            }

            if(!this.isInVehicleMode) {
                return;
            }

            // The time keeps falling below zero after the end, and each value is saved.
            this.currentTime -= Time.deltaTime;
            if(!SaveCurrentTimeToUDM()) {
                Util.LogWarning("UIVehicleTimer: save current time failure");
            }
            // A limit of zero or less skips both the bar update and the end notification.
            if(this.vehicleTimeLimit <= 0.0f) {
                return;
            }

            if(this.timerBar && vehicleTimeLimit != 0.0f) {
                // Example: 4 seconds left of 10 gives 0.4; once the time is negative the clamp
                // holds the bar at 0.
                this.timerBar.value = Mathf.Clamp(this.currentTime / vehicleTimeLimit, 0, 1);
            }
            else {
                Util.LogWarning("UIVehicleTimer: Update: timerBar not found or vehicleTimeLimit == 0");
            }

            // hasNotifiedDone limits the notification to one per countdown; ResetValues clears it.
            if(this.currentTime <= 0.0f && !this.hasNotifiedDone) {
                if(this.nm == null) {
                    this.nm = GetNotifyMgr();
                    if(this.nm == null) {
                        return;
                    }
                }

                Util.Log("vehicle time's up!");
                this.nm.PostNotify(NotifyType.VehicleEndReached, this);
                this.hasNotifiedDone = true;
            }
        }

        public float GetCurrentVehicleDuration() {
            return this.currentTime;
        }

        bool SaveCurrentTimeToUDM() {
            if(this.udm == null) {
                this.udm = GetUserDataMgr();
                if(this.udm == null) {
                    return false;
                }
            }

            this.udm.SetFloat("RunVehicleCurrDuration", this.currentTime);
            return true;
        }

        /// <summary>
        /// Starts a new countdown from the limit. A limit of zero or less is replaced by the stored
        /// RunVehicleMaxDuration (10 when absent), and the limit is then saved back under that key.
        /// It also clears pause, notification and vehicle-mode state, so callers that want counting
        /// must set isInVehicleMode afterwards.
        /// </summary>
        void ResetValues() {
            if(this.udm == null) {
                this.udm = GetUserDataMgr();
                if(this.udm == null) {
                    return;
                }
            }
            if(this.vehicleTimeLimit <= 0.0f) {
                Util.LogWarning("vehicleTimeLimit value is invalid, using 10.0f");
                this.vehicleTimeLimit = this.udm.GetFloat("RunVehicleMaxDuration", 10.0f);
            }
            this.udm.SetFloat("RunVehicleMaxDuration", this.vehicleTimeLimit);
            this.currentTime = this.vehicleTimeLimit;
            this.isPaused = false;
            this.hasNotifiedDone = false;
            this.isInVehicleMode = false;
        }

        void AddListeners() {
            if(this.nm == null) {
                this.nm = GetNotifyMgr();
                if(this.nm == null) {
                    return;
                }
            }

            this.nm.AddListener(NotifyType.PauseGame, OnPause);
            this.nm.AddListener(NotifyType.UnpauseGame, OnUnpause);
            this.nm.AddListener(NotifyType.RunPlayerChanged, OnRunPlayerChanged);
        }

        void RemoveListeners() {
            if(this.nm == null) {
                this.nm = GetNotifyMgr();
                if(this.nm == null) {
                    return;
                }
            }

            this.nm.RemoveListener(NotifyType.PauseGame, OnPause);
            this.nm.RemoveListener(NotifyType.UnpauseGame, OnUnpause);
            this.nm.RemoveListener(NotifyType.RunPlayerChanged, OnRunPlayerChanged);
        }

        /// <summary>
        /// Takes the limit from the RunnerSky stored under "controller"; a missing key or null
        /// controller keeps the current limit.
        /// </summary>
        void GetTimeLimitFromRunnerSky(Hashtable data) {
            if(!data.ContainsKey("controller")) {
                return;
            }
            RunnerSky controller = (RunnerSky) data["controller"];
            if(controller == null) {
                return;
            }

            this.vehicleTimeLimit = controller.timeLimit;
            Util.Log("Vehicle time limit set");
        }

        void OnPause(Notify n) {
            this.isPaused = true;
        }

        void OnUnpause(Notify n) {
            this.isPaused = false;
        }

        void OnRunPlayerChanged(Notify n) {
            if(n.data == null) {
                return;
            }

            if(!n.data.ContainsKey("runnerplane")) {
                return;
            }

            // The plane type arrives as an int and is cast to RunnerPlane.
            RunnerPlane type = (RunnerPlane) (int) n.data["runnerplane"];
            
            if(type == RunnerPlane.Data) {
                this.transform.position = OFF_SCREEN;
                this.isInVehicleMode = false;
                ResetValues();
            }
            else if(type == RunnerPlane.Sky) {
                // The limit is read before ResetValues, so the countdown starts from the new
                // limit. Vehicle mode is set last, because ResetValues clears it.
                GetTimeLimitFromRunnerSky(n.data);
                ResetValues();
                this.transform.position = this.origPosition;
                this.isInVehicleMode = true;
            }
        }
	}
}
