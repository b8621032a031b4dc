/*
 * Runs the world-map screen: a globe with a cloned button for each kaiju fight and each
 * endless-run city, placed over the globe's viewport positions. OnFinishedShow and OnLevelUp
 * rebuild the cities list through InitRuns, using the cached fight data and the saved fight level,
 * and clone kaijuButton or runButton for each entry. A small FSM with Init, World, Level and Quit
 * states is built in InitFSM on Show and ticked from Update. It decides each frame whether the
 * buttons are positioned and scaled against the globe (World) or the level panel is shown (Level).
 * Click handlers find the clicked city by matching UIButton.current's parent against each CityData
 * button, write level indices into user data, then open another UI or change game state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Swrve;
using Swrve.ResourceManager;
using System;

namespace LORVINEX
{
    public class UIWorldMap : UIBase
    {
        public string tooltipHQ = string.Empty;
        public string tooltipKaiju = string.Empty;
        public string tooltipSocialite = string.Empty;

        public GameObject newsGroup;
        public GameObject levelGroup;
        /// <summary>
        /// Templates that CreateButton clones: runButton for endless-run cities and kaijuButton for
        /// fights. The "Locked" child of kaijuButton also supplies the gray sprite name.
        /// </summary>
        public GameObject runButton;
        public GameObject kaijuButton;
        public GameObject globeGroup;
        /// <summary>
        /// UpdateGlobePosition converts this widget's world position to a UI-camera viewport point
        /// and centers the globe on it.
        /// </summary>
        public GameObject globeWidgetParent;
        public GameObject levelLockedGroup;
        public GameObject levelUnlockedGroup;
        public UILabel runLevelLabel;
        public UILabel runLevelDesc;
        public UILabel lockedRunLevelLabel;
        public UISprite runLevelSprite;
        public UILabel highScoreCoins;
        public UILabel highScoreDistance;

        public string feedbackURL = "http://feedback.example/";

        /// <summary>
        /// ShowWorldButtons uses these two values: a button's viewport distance from the globe
        /// center, divided by worldButtonMaxDist, picks a scale between 1 and worldButtonMinScale.
        /// </summary>
        public float worldButtonMinScale = 0.4f;
        public float worldButtonMaxDist = 0.4f;
        /// <summary>
        /// Read lazily, once, from the kaiju template's "Locked" sprite. Beaten fights are grayed
        /// out with this sprite, and pulsing sprites that use it are stopped.
        /// </summary>
        private string nonActiveKaijuSpriteName;

        /// <summary>
        /// Idle/selected object pairs set in the inspector and swapped by SwitchWorldMapBtnState.
        /// </summary>
        [SerializeField]
        WorldMapBtnStates storeBtnStates;
        [SerializeField]
        WorldMapBtnStates comicsBtnStates;
        [SerializeField]
        WorldMapBtnStates FBBtnStates;
        [SerializeField]
        WorldMapBtnStates inboxBtnStates;
        [SerializeField]
        WorldMapBtnStates HQBtnStates;

        /// <summary>
        /// Marked Serializable so Unity can store and edit these pairs as inspector fields.
        /// </summary>
        [Serializable]
        class WorldMapBtnStates
        {
            public GameObject idle;
            public GameObject selected;
        }

        /// <summary>
        /// Set by OnResetData and consumed by the next OnGainFocus, which switches the game state
        /// to "loading".
        /// </summary>
        private bool dataResetTriggered = false;

        /// <summary>
        /// States are added to the FSM only on the first InitFSM call. Later Show or OnEnable calls
        /// only put it back into Init.
        /// </summary>
        FSM fsm = new FSM();

        /// <summary>
        /// One globe button entry. fight is set for both kinds of entry, while run is set only for
        /// endless entries. slotIndex separates several buttons in the same city and is passed as a
        /// string to GetObjectPos. isEnabled false hides the button, and isOpen chooses between its
        /// Locked and Unlocked children.
        /// </summary>
        class CityData
        {
            public GameObject button;
            public DataRobotFight fight;
            public DataProcHolder run;
            public WorldCity city;
            public int slotIndex;
            public bool isEnabled = true;
            public bool isOpen = true;
        }

        /// <summary>
        /// Rebuilt by ClearCitiesData followed by InitRuns. Each click handler searches it linearly
        /// for the entry that owns the clicked button.
        /// </summary>
        List<CityData> cities = new List<CityData>();

        /// <summary>
        /// Holds every clone made by CreateButton. OnFinishedHide destroys them, and OnGainFocus
        /// resets their button colors.
        /// </summary>
        List<GameObject> clonedButtonSet = new List<GameObject>();

        /// <summary>
        /// Player level at which the store tutorial starts. It runs once, guarded by the
        /// TutorialStoreDone flag.
        /// </summary>
        [SerializeField()] [Header("Tutorial Stuff")]
        private int menuStoreTutorialLevelTrigger = 3;
        GlobeController globeCont = null;

        /// <summary>
        /// When true, the next ShowWorldButtons pass rebuilds each button's locked/unlocked
        /// children, labels, portraits and enabled state, not just its position. That pass clears
        /// the flag.
        /// </summary>
        bool refreshCityButtons = true;

        /// <summary>
        /// Per-city slot counter keyed by the WorldCity name. Each counter is post-incremented as
        /// buttons are made. Example: two fights in Beach take slots 0 and 1, and an endless Beach
        /// entry then takes slot 2.
        /// </summary>
        Dictionary<string, int> kaijuCityIndex = new Dictionary<string, int>();
        /// <summary>
        /// Written to RunLevelTargetDistance by OnEndlessRunBtn, in place of the kaiju distance
        /// that OnKaijuBtn writes there.
        /// </summary>
        readonly int IS_ENDLESS_MODE = -1;

        /// <summary>
        /// Set by OnWorldRunBtn and read by LevelEnter to fill in the level panel.
        /// </summary>
        DataProcHolder selectedRun = null;

        /// <summary>
        /// Clears city data, then wires OnKaijuBtn onto every UIButton under the kaiju template,
        /// including inactive ones. The clones CreateButton later instantiates from this template
        /// carry the same callback.
        /// </summary>
        public override void Start()
        {
            base.Start();

            // Init cities
            ClearCitiesData();

            if (kaijuButton != null)
            {
                UIButton[] buttons = kaijuButton.GetComponentsInChildren<UIButton>(true);
                foreach (UIButton button in buttons)
                {
                    if (button == null)
                        continue;

                    // Register events in code so we don't bind the prefabs to the scene
                    EventDelegate callback = new EventDelegate(this, "OnKaijuBtn");
                    button.onClick.Add(callback);
                }
            }

        }

        /// <summary>
        /// Only ticks the FSM. Before the first Show, the FSM has no states.
        /// </summary>
        public void Update()
        {

            fsm.Update();

        }



        /// <summary>
        /// If the FSM was already built, re-enabling restarts it in Init, which hides the buttons
        /// and moves to World on the next tick. Listeners added here are removed in OnDisable.
        /// </summary>
        void OnEnable()
        {

            if (!fsm.IsEmpty())
                fsm.SetState("Init", true);

            NotifyMgr notifyMgr = GetNotifyMgr();
            if (notifyMgr != null)
            {
                notifyMgr.AddListener(NotifyType.PlayerLevelUp, OnLevelUp);
                notifyMgr.AddListener(NotifyType.DismissRatingPrompt, OnDismissRatingPrompt);
                notifyMgr.AddListener(NotifyType.PlayerPrefsReset, OnResetData);
            }
        }

        void OnDisable()
        {
            NotifyMgr notifyMgr = GetNotifyMgr();

            if (notifyMgr != null)
            {
                notifyMgr.RemoveListener(NotifyType.PlayerLevelUp, OnLevelUp);
                notifyMgr.RemoveListener(NotifyType.DismissRatingPrompt, OnDismissRatingPrompt);
                notifyMgr.RemoveListener(NotifyType.PlayerPrefsReset, OnResetData);
            }
        }

        // Use this function instead of Start(), which is called only once, bugs out if player logout -> login
        public override void Show(Hashtable param)
        {
            // InitFSM builds the states on the first call and resets to Init on later ones. World
            // buttons stay hidden here until the World state's per-frame update shows them.
            base.Show(param);
            InitFSM();

            if (globeGroup != null)
            {
                globeGroup.SetActive(true);

                if (GetGlobeController() != null)
                {
                    GetGlobeController().FocusRunCity();
                }
            }

            // Remove Main Menu
            GetUIMgr().HideUI("UIMainMenu");

            HideWorldButtons();

            // Swrve
            Analytics.EventDataBegin();
            Analytics.EventSetName("show.uiworldmap");
            Analytics.EventDataEnd();
        }

        /// <summary>
        /// Rebuilds city data once the show animation finishes, then runs the tutorial checks. The
        /// store tutorial flag is set right after starting it, so it runs once. The map tutorial
        /// starts on every show until TutorialMapDone is 1. When InitRuns found no current fight
        /// (nextKaijuCity is None), the method returns before the warning. The warning is also
        /// skipped while the rating prompt is up.
        /// </summary>
        public override void OnFinishedShow()
        {
            base.OnFinishedShow();

            ClearCitiesData();
            InitFights();
            InitRuns();

            // Usually on menu init we check for rating prompt, but check it here if tutorial already played before
            if (GameMgr.GetUDM().GetInt("TutorialEndlessDone", 0) != 0)
            {
                StartCoroutine(CheckRatingCR());
            }

            TutorialMgr tutMgr = GetTutorialMgr();
            UserDataMgr udm = GameMgr.GetUDM();

            // May or may not already have tutorial playing
            if (udm.GetInt("PlayerLevel",0) >= menuStoreTutorialLevelTrigger && !udm.GetBool("TutorialStoreDone", false) && tutMgr != null)
            {
                tutMgr.StartTutorial ("_DataMenuStoreTutorial", false);
                udm.SetBool ("TutorialStoreDone", true);
            }

            bool mapTut = (GameMgr.GetUDM().GetInt("TutorialMapDone", 0) == 1);
            if(!mapTut && tutMgr != null)
            {
                tutMgr.StartTutorial("_DataMapTutorial");
            }
            

            // Check for new unlocked kaiju
            if (nextKaijuCity == WorldCity.None)
            {
                return;
            }

            if (!GetUIMgr().IsUIActive("UIRatingPrompt1"))
                CheckShowWarning();
        }

        /// <summary>
        /// Destroys every clone and empties the set. The cities list keeps its entries until the
        /// next rebuild. Unity's overloaded null check makes destroyed buttons compare equal to
        /// null, so loops over cities skip them.
        /// </summary>
        public override void OnFinishedHide()
        {
            Util.Log("UIWorldMap::OnFinishedHide");
            base.OnFinishedHide();

            if (globeGroup != null)
            {
                globeGroup.SetActive(false);
            }

            foreach (GameObject button in clonedButtonSet)
            {
                Destroy(button);
            }

            clonedButtonSet.Clear();
        }

        /// <summary>
        /// Forces a full button refresh and resets clone colors to white. A pending data reset
        /// sends the game to "loading". In World the globe is re-enabled, and in Level the
        /// HeroUpdated notification is posted again.
        /// </summary>
        protected override void OnGainFocus()
        {
            base.OnGainFocus();
            refreshCityButtons = true;
            // get rid of pressed color
            foreach (GameObject button in clonedButtonSet)
            {
                UIButton[] buttons = button.GetComponentsInChildren<UIButton>();

                foreach (UIButton uiButton in buttons)
                {
                    uiButton.defaultColor = Color.white;
                }
            }

            if (dataResetTriggered)
            {
                dataResetTriggered = false;
                if (GetGameStateMgr() != null)
                {
                    GetGameStateMgr().SetState("loading");
                }
            }

            if (fsm.GetCurrentState() == "World" && GetGlobeController() != null)
            {
                GetGlobeController().enabled = true;
            }

            if (fsm.GetCurrentState() == "Level")
            {

                NotifyMgr notifyMgr = GameMgr.Instance.GetNotifyMgr();
                if (notifyMgr == null)
                {
                    return;
                }
                notifyMgr.PostNotify(NotifyType.HeroUpdated, this);
            }
        }

        /// <summary>
        /// Stops globe input while another UI holds focus. OnGainFocus turns the globe back on only
        /// when the FSM is in World.
        /// </summary>
        protected override void OnLoseFocus()
        {
            base.OnLoseFocus();

            if (GetGlobeController() != null)
            {
                GetGlobeController().enabled = false;
            }
        }



        /// <summary>
        /// Init is the only state added with the trailing true argument. Quit has no exit handler.
        /// </summary>
        void InitFSM()
        {

            if (fsm.IsEmpty())
            {
                fsm.AddState("Init", InitEnter, InitUpdate, null, true);
                fsm.AddState("World", WorldEnter, WorldUpdate, WorldExit);
                fsm.AddState("Level", LevelEnter, LevelUpdate, LevelExit);
                fsm.AddState("Quit", QuitEnter, QuitUpdate);
            }
            else
            {
                fsm.SetState("Init", true);
            }

        }


        /// <summary>
        /// Shows the rating prompt only when UserDataMgr.RateCanShow allows it after the wait.
        /// </summary>
        IEnumerator CheckRatingCR()
        {

            // HACK - it takes a little bit for the UI to be back up
            yield return new WaitForSeconds(.2f);   // play our rating gate after a short delay so tutorial script pops up first

            if (UserDataMgr.RateCanShow())
            {
                UIMgr uiMgr = GetUIMgr();
                if (uiMgr != null)
                {
                    uiMgr.ShowUI("UIRatingPrompt1");
                }
            }
        }

        /// <summary>
        /// Called when the rating prompt is dismissed, so a warning held back while the prompt was
        /// up can show now.
        /// </summary>
        public void OnDismissRatingPrompt(Notify n)
        {
            // Don't show the warning while the Kaiju Alert is up
            if (!GetUIMgr().IsUIActive("UIKaijuAlert"))
            {
                CheckShowWarning();
            }
        }

        public void OnResetData(Notify n)
        {
            dataResetTriggered = true;
        }


        /// <summary>
        /// Cached lazily. While nothing is found, or globeGroup is null, it returns null and
        /// searches again on the next call.
        /// </summary>
        GlobeController GetGlobeController()
        {
            if (globeCont == null && globeGroup != null)
            {
                // NOTE: Able to find inactive components
                globeCont = globeGroup.GetComponentInChildren<GlobeController>();
            }

            return globeCont;
        }


        /// <summary>
        /// Each missing piece makes it return silently. The viewport point is in 0..1 UI-camera
        /// coordinates, which AlignCenterToViewport receives as given.
        /// </summary>
        void UpdateGlobePosition()
        {
            if (globeGroup == null ||
                globeWidgetParent == null)
            {
                return;
            }

            if (UICamera.mainCamera == null)
            {
                return;
            }

            if (GetGlobeController() == null)
            {
                return;
            }


            // Retrieve the widget location from widget
            Vector3 viewPos = UICamera.mainCamera.WorldToViewportPoint(globeWidgetParent.transform.position);
            GetGlobeController().AlignCenterToViewport(viewPos);
        }

        /// <summary>
        /// With immediate, the group is simply switched on or off. Otherwise the group stays active
        /// while its tweens play forward (show) or backward (hide), and its buttons are enabled or
        /// disabled to match. So an animated hide leaves the group active.
        /// </summary>
        void ToggleLevelGroup(bool enabled, bool immediate = true)
        {
            if (levelGroup == null)
            {
                return;
            }

            // Just toggle off/on
            if (immediate)
            {
                NGUITools.SetActive(levelGroup, enabled);
                return;
            }

            // For animation
            NGUITools.SetActive(levelGroup, true);

            UITweener[] tweens = levelGroup.GetComponents<UITweener>();

            foreach (UITweener tween in tweens)
            {
                tween.Play(enabled);
            }


            UIButton[] buttons = levelGroup.GetComponentsInChildren<UIButton>();
            foreach (UIButton button in buttons)
            {
                button.isEnabled = enabled;
            }
        }

        /// <summary>
        /// Only active buttons are found, since the search does not include inactive children.
        /// Clones are included because CreateButton parents them to this transform. LevelEnter
        /// calls this before activating levelGroup, so the level panel's buttons are not disabled.
        /// </summary>
        public void ToggleGeneralButtons(bool enabled)
        {
            UIButton[] buttons = GetComponentsInChildren<UIButton>();

            foreach (UIButton button in buttons)
            {
                button.isEnabled = enabled;
            }
        }

        void InitFights()
        {
        }

        /// <summary>
        /// Builds every city entry from the saved CurrentFightLevel. Fights below that level count
        /// as beaten, the fight at that level is the next one, and higher fights are hidden. Cities
        /// whose fights are all beaten also get an endless-run button.
        /// </summary>
        void InitRuns()
        {
            int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);
            int fightLevel = GameMgr.GetUDM().GetInt("CurrentFightLevel", 0);

            int runDataCount = GSRun.GetRunDataCount();
            DataRobotFight[] list = GetFightsCached();

            // Resets slot counters for these eight cities only. A fight or endless city outside
            // them would make the kaijuCityIndex lookups below throw KeyNotFoundException.
            kaijuCityIndex[WorldCity.Beach.ToString()] = 0;
            kaijuCityIndex[WorldCity.DustyDunes.ToString()] = 0;
            kaijuCityIndex[WorldCity.FrostValley.ToString()] = 0;
            kaijuCityIndex[WorldCity.GreatJungle.ToString()] = 0;
            kaijuCityIndex[WorldCity.LavaLands.ToString()] = 0;
            kaijuCityIndex[WorldCity.SilverCity.ToString()] = 0;
            kaijuCityIndex[WorldCity.Technopolis.ToString()] = 0;
            kaijuCityIndex[WorldCity.WallOfOrient.ToString()] = 0;
            nextKaijuCity = WorldCity.None;

            var beatenFights = new List<DataRobotFight>();
            int i = 0;
            // Fights are visited in ascending playerLevel order, and those with playerLevel 0 or
            // less get no button.
            foreach (DataRobotFight robotFight in list.OrderBy(t => t.playerLevel))
            {
                i++;
                if (robotFight == null) continue;
                
                if (robotFight.playerLevel <= 0) continue;

                // Both flags come from the same comparison. So a fight above the saved level is
                // not drawn locked: ShowWorldButtons hides it outright. Example: with
                // CurrentFightLevel 3, fights at levels 1 to 3 are shown and level 4 is hidden.
                var kaijuCityData = new CityData
                {
                    fight = robotFight,
                    isEnabled = (fightLevel >= robotFight.fightLevel),
                    isOpen = (fightLevel >= robotFight.fightLevel),
                    city = robotFight.city,
                    slotIndex = kaijuCityIndex[robotFight.city.ToString()]++,
                    button = CreateButton(kaijuButton)
                };

                // Only fights strictly below the saved level are grayed and recorded as beaten.
                // With level 3, fights 1 and 2 are beaten and fight 3 stays active.
                if (kaijuCityData.button != null && fightLevel > robotFight.fightLevel)
                {
                    GrayOutKaijuButton(kaijuCityData.button);
                    beatenFights.Add(robotFight);
                }

                cities.Add(kaijuCityData);

                // If several fights share the saved level, the last one in playerLevel order sets
                // nextKaijuCity.
                if (fightLevel == robotFight.fightLevel)
                {
                    nextKaijuCity = robotFight.city;
                    GlobeController gc = GetGlobeController();

                    if (gc != null)
                    {
                        gc.SpinAndFocus(robotFight.city, 2, 1);
                    }
                }
            }
            
            // Starts from all fights and removes every fight whose kaijuName matches a beaten
            // fight. Fights sharing a name therefore count as beaten together.
            var unbeatenFights = new List<DataRobotFight>(list);
            foreach (DataRobotFight kaiju in list)
            {
                foreach (DataRobotFight beatenKaiju in beatenFights)
                {
                    if (kaiju.kaijuName != beatenKaiju.kaijuName)
                        continue;

                    unbeatenFights.Remove(kaiju);
                    break;
                }
            }
            
            var cityChecklist = true;

            // Walks the WorldCity values by position, treating each value's integer as its
            // position and skipping index 0. A city qualifies for endless mode when no unbeaten
            // fight is there and at least one beaten fight is. So Beach with two beaten fights
            // qualifies, Beach with one unbeaten fight does not, and a city with no fights does
            // not.
            int cityCount = Enum.GetNames(typeof(WorldCity)).Length;
            var endlessCities = new List<WorldCity>();
            for (int cityindex = 0; cityindex < cityCount; cityindex++)
            {
                cityChecklist = true;

                if (cityindex == 0) continue;

                foreach (DataRobotFight kaij in unbeatenFights)
                {
                    if ((int) kaij.city != cityindex) continue;

                    cityChecklist = false;
                    break;
                }

                if (!cityChecklist)
                    continue;

                foreach (DataRobotFight kaiju in beatenFights)
                {
                    if ((int)kaiju.city != cityindex)
                        continue;

                    endlessCities.Add((WorldCity)cityindex);
                    break;
                }
            }
            // After the loop this holds the last qualifying city in enum order. That city is where
            // the endless tutorial spins the globe.
            var endlessCity = WorldCity.None;

            foreach (WorldCity city in endlessCities)
            {
                // The fight here is the first cached fight in that city, used for its dataRunIndex
                // and portrait. The slot follows that city's fight buttons, and the entry is
                // always shown as open.
                var endlessData = new CityData
                {
                    fight = GenerateDataRobotFightFromWorldCity(city),
                    isEnabled = true,
                    isOpen = true,
                    city = city,
                    slotIndex = kaijuCityIndex[city.ToString()]++,
                    button = CreateButton(runButton)
                };
                endlessData.run = GSRun.GetRunDataObject(endlessData.fight.dataRunIndex).GetComponent<DataProcHolder>();

                endlessCity = endlessData.city;
                cities.Add(endlessData);
            }

            // The endless tutorial starts on every rebuild until TutorialEndlessDone becomes
            // nonzero, but only if some city already qualifies for endless mode.
            if (GameMgr.GetUDM().GetInt("TutorialEndlessDone", 0) == 0 &&
                endlessCity != WorldCity.None)
            {
                GlobeController gc = GetGlobeController();

                if (gc != null)
                {
                    gc.SpinAndFocus(endlessCity, 2, 1);
                }

                GetTutorialMgr().StartTutorial("_DataEndlessTutorial", false);
            }
        }

        /// <summary>
        /// Searches in cache order, not sorted by level, and returns the first fight whose city
        /// matches. It returns null when nothing matches or the cache could not load.
        /// </summary>
        DataRobotFight GenerateDataRobotFightFromWorldCity(WorldCity city)
        {
            DataRobotFight robo = null;
            DataRobotFight[] cachedFights = GetFightsCached();
            
            if (cachedFights == null)
            {
                return null;
            }

            foreach (DataRobotFight fight in cachedFights)
            {
                if (fight.city == city)
                {
                    robo = fight;
                    break;
                }
            }
            
            return robo;
        }

        /// <summary>
        /// Copies the template's "Locked" sprite name into the clone's "Unlocked" button
        /// normalSprite. The name is read from kaijuButton, not the clone, and only once. If any
        /// child or component is missing, it returns without changing the button.
        /// </summary>
        void GrayOutKaijuButton(GameObject buttonObj)
        {
            if (buttonObj == null)
            {
                return;
            }
            Transform child = null;

            if (string.IsNullOrEmpty(nonActiveKaijuSpriteName))
            {
                child = kaijuButton.transform.FindChild("Locked");
                if (child == null)
                {
                    return;
                }

                GameObject lockedObj = child.gameObject;
                if (lockedObj == null)
                {
                    return;
                }

                UISprite lockedSprite = lockedObj.GetComponent<UISprite>();
                if (lockedSprite == null)
                {
                    return;
                }
                nonActiveKaijuSpriteName = lockedSprite.spriteName;
            }

            child = null;
            child = buttonObj.transform.FindChild("Unlocked");
            if (child == null)
            {
                return;
            }

            GameObject unlockedObj = child.gameObject;
            if (unlockedObj == null)
            {
                return;
            }

            UIButton unlockedButt = unlockedObj.GetComponent<UIButton>();

            if (unlockedButt == null)
            {
                return;
            }
            unlockedButt.normalSprite = nonActiveKaijuSpriteName;
        }

        /// <summary>
        /// Loads from GSRobot on the first call and returns the same array afterwards without
        /// querying again. A null result is not kept, so the next call queries again.
        /// </summary>
        DataRobotFight[] GetFightsCached()
        {
            if (dataFightList == null)
            {
                dataFightList = GSRobot.GetFights();
            }
            else
            {
                return dataFightList;
            }

            if (dataFightList == null)
            { 
                return null;
            }
 
            return dataFightList;
        }

        /// <summary>
        /// None when no fight's fightLevel equals the saved level.
        /// </summary>
        WorldCity nextKaijuCity;
        DataRobotFight[] dataFightList;

        /// <summary>
        /// NewLockedKaijuAvailable defaults to 1, so the first check fires. Setting it to 0 stops
        /// later checks until something sets it back to 1. When it fires, the globe spins to
        /// nextKaijuCity.
        /// </summary>
        void CheckShowWarning()
        {
            if (GameMgr.GetUDM().GetInt("NewLockedKaijuAvailable", 1) != 1)
            {
                return;
            }

            GameMgr.GetUDM().SetInt("NewLockedKaijuAvailable", 0);

            GlobeController gc = GetGlobeController();
            if (gc != null)
            {
                gc.SpinAndFocus(nextKaijuCity, 2, 1);

                TutorialMgr tutMgr = GetTutorialMgr();
                if (tutMgr == null)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// If the early gate was hit, a stored UserMIN leads to the subscription gate UI and an
        /// empty one to the registration gate UI. Otherwise, at player level 4 or higher, the
        /// platform manager's heartbeat is called.
        /// </summary>
        public void CheckShowRegistration()
        {
            if (GameMgr.GetUDM().GetInt("LanteviaRegGateHit", 0) == 1)
            {
                //ok user skipped the early gate, test user for subscription now
                if (GameMgr.GetUDM().GetString("UserMIN", string.Empty) != string.Empty)
                {
                    GetUIMgr().ShowUI("UIGateSubscription_Lantevia");
                }
                else
                {
                    GetUIMgr().ShowUI("UIGateRegistration_Lantevia");
                }
            }
            else
            {
                int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);

                if (playerLevel >= 4)
                {
                    //ok not hit early gates, check if user needs to hit gates here because he passed
                    AltitudePlatformMgr.Instance.CallHeartbeat();
                }
            }
        }

        /// <summary>
        /// The clone is parented to this screen and takes the template's world position, rotation
        /// and local scale. It is tracked in clonedButtonSet so OnFinishedHide can destroy it. A
        /// null template gives a null button, which every CityData loop skips.
        /// </summary>
        GameObject CreateButton(GameObject source)
        {
            if (source == null)
            {
                return null;
            }

            GameObject clonedButton = (GameObject)Instantiate(source);
            clonedButton.transform.parent = this.transform;
            clonedButton.transform.position = source.transform.position;
            clonedButton.transform.rotation = source.transform.rotation;
            clonedButton.transform.localScale = source.transform.localScale;
            clonedButtonSet.Add(clonedButton);

            return clonedButton;
        }

        /// <summary>
        /// The set is emptied without destroying anything. The city loop then destroys the same
        /// objects, since every clone is a city button.
        /// </summary>
        void ClearCitiesData()
        {
            clonedButtonSet.Clear();

            foreach (CityData city in cities)
            {
                if (city.button != null)
                {
                    Destroy(city.button);
                }
            }

            cities.Clear();
        }

        /// <summary>
        /// Sets the "KaijuPortrait" child sprite under the given Locked or Unlocked object. An
        /// empty name or any missing piece leaves it unchanged.
        /// </summary>
        void SetKaijuPortrait(GameObject parent, string spriteName)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                return;
            }
            if (parent == null)
            {
                return;
            }

            GameObject portraitObj = Util.Find(parent, "KaijuPortrait");
            if (portraitObj == null)
            {
                return;
            }
            UISprite portraitSprite = portraitObj.GetComponent<UISprite>();
            if (portraitSprite == null)
            {
                return;
            }

            portraitSprite.spriteName = spriteName;
        }

        /// <summary>
        /// Only deactivates buttons that are active. The next ShowWorldButtons pass sees them as
        /// inactive and rebuilds them fully.
        /// </summary>
        void HideWorldButtons()
        {
            foreach (CityData city in cities)
            {
                if (city == null)
                {
                    continue;
                }

                if (city.button == null)
                {
                    continue;
                }

                if (!city.button.activeSelf)
                {
                    continue;
                }
                NGUITools.SetActive(city.button, false);
            }
        }

        /// <summary>
        /// Runs every frame in the World state while the screen is not animating. Hidden or
        /// unplaceable cities are deactivated, each button is rebuilt when inactive or when a
        /// refresh is pending, and each button is then positioned and scaled from its globe point.
        /// </summary>
        void ShowWorldButtons()
        {
            bool unlocked = true;

            GlobeController gc = GetGlobeController();

            if (gc == null)
            {
                return;
            }

            int playerLevel = GameMgr.GetUDM().GetInt("PlayerLevel", 0);

            // The globe center's z is zeroed like each city point's, so distances below are
            // measured in the viewport plane only.
            Vector3 globeCenter = gc.GetGlobeVPPos();
            globeCenter.z = 0;

            foreach (CityData city in cities)
            {
                if (city == null)
                {
                    continue;
                }

                if (city.button == null)
                {
                    continue;
                }

                GameObject cityObj = city.button;
                if (!city.isEnabled)
                {
                    NGUITools.SetActive(cityObj, false);
                    continue;
                }

                Vector3 cityViewPos = gc.GetObjectPos(city.city, city.slotIndex.ToString());
                // A point equal to Vector3.back is how GetObjectPos reports a slot it cannot
                // place, so that button is hidden.
                if (cityViewPos == Vector3.back)
                {
                    NGUITools.SetActive(cityObj, false);
                    continue;
                }

                // Whether show or not, object still exists, so calculate position and scale
                cityViewPos.z = 0;

                // The button is deactivated while it is rebuilt and reactivated at the end.
                // Entries hidden by the refresh pass or HideWorldButtons get their children,
                // labels and portraits set again here.
                if (!cityObj.activeSelf || refreshCityButtons)
                {
                    NGUITools.SetActive(cityObj, false);

                    GameObject lockedObj = Util.Find(cityObj, "Locked");
                    GameObject unlockedObj = Util.Find(cityObj, "Unlocked");

                    NGUITools.SetActive(lockedObj, !city.isOpen);
                    // unlocked is true throughout, so the Unlocked child shows exactly when the
                    // city is open.
                    NGUITools.SetActive(unlockedObj, (city.isOpen == unlocked));

                    if (city.fight != null)
                    {
                        if (!city.isOpen)
                        {
                            Util.SetUILabel(cityObj, "LockedLabel", "LVL" + city.fight.playerLevel);
                        }
                        else if (city.isOpen && unlockedObj != null)
                        {

                            // "Replay" appears when the fight's required player level is below the
                            // player's level. Example: at player level 5, a fight requiring 3
                            // reads "Replay" and one requiring 5 reads "FIGHT".
                            string txt = "FIGHT";
                            if (city.fight.playerLevel < playerLevel)
                            {
                                txt = "Replay";
                            }
                            Util.SetUILabel(unlockedObj, "FightLabel", txt);

                        }

                        SetKaijuPortrait(lockedObj, city.fight.spriteChibi);
                        SetKaijuPortrait(unlockedObj, city.fight.spriteChibi);
                    }

                    UIButton[] buttons = cityObj.GetComponentsInChildren<UIButton>(true);

                    foreach (UIButton butt in buttons)
                    {
                        // Rebuilt buttons are clickable only while this screen has focus.
                        butt.isEnabled = (haveFocus);
                    }

                    NGUITools.SetActive(cityObj, true);

                }

                // Object is shown, calculate position and scale
                Vector3 newButtonPos = UICamera.mainCamera.ViewportToWorldPoint(cityViewPos);


                cityObj.transform.position = newButtonPos;

                // Example with both defaults at 0.4: a button 0.2 from the center gives dist 0.5
                // and scale Lerp(1, 0.4, 0.5) = 0.7. A button 0.36 away gives dist 0.9, which is
                // above 0.8, snaps to 1 and gives scale 0.4.
                float magnitude = (cityViewPos - globeCenter).magnitude;
                float dist = magnitude / worldButtonMaxDist;

                float minDist = 0;
                float maxDist = 0.8f;

                if (dist < minDist)
                {
                    dist = 0;
                }
                else if (dist > maxDist)
                {
                    dist = 1;
                }

                float scale = Mathf.Lerp(1, worldButtonMinScale, dist);
                cityObj.transform.localScale = new Vector3(scale, scale, scale);

                // Play the glow pulse on active sprites, stop it on the inactive sprite
                // Get all TweenScale component
                TweenScale[] tweeners = cityObj.GetComponentsInChildren<TweenScale>();

                UISprite sprite = null;


                // If the template lacks a Locked UISprite, this returns from the whole method.
                // Remaining cities are then skipped this frame and refreshCityButtons stays set.
                if (string.IsNullOrEmpty(nonActiveKaijuSpriteName))
                {
                    Transform child = kaijuButton.transform.FindChild("Locked");
                    if (child == null)
                    {
                        return;
                    }

                    GameObject lockedObj = child.gameObject;
                    if (lockedObj == null)
                    {
                        return;
                    }

                    UISprite lockedSprite = lockedObj.GetComponent<UISprite>();
                    if (lockedSprite == null)
                    {
                        return;
                    }
                    nonActiveKaijuSpriteName = lockedSprite.spriteName;
                }

                int size = 0;
                foreach (TweenScale tweener in tweeners)
                {

                    if (tweener == null)
                    {
                        continue;
                    }

                    if (tweener.style == UITweener.Style.PingPong)
                    {
                        sprite = tweener.gameObject.GetComponent<UISprite>();

                        if (sprite == null)
                        {
                            continue;
                        }

                        if (string.IsNullOrEmpty(sprite.spriteName))
                        {
                            continue;
                        }

                        if (sprite.spriteName == nonActiveKaijuSpriteName)
                        {
                            tweener.enabled = false;
                        }
                        else
                        {
                            tweener.enabled = true;
                        }
                    }
                }
            }

            // Reached only after every city is processed, so a full rebuild happens once per
            // refresh request.
            refreshCityButtons = false;
        }


        /// <summary>
        /// Called every frame from WorldUpdate.
        /// </summary>
        void UpdateWorldButtons()
        {
            // Prevent button flying or move to wrong position
            if (IsShowing() || IsHiding())
            {
                HideWorldButtons();

            }
            else
            {
                ShowWorldButtons();
            }
        }


        /// <summary>
        /// Reads the IsEnabled attribute of the SingleKaijuFight Swrve resource. A value of 0 gives
        /// false and any other integer gives true. A missing resource or attribute, or any
        /// exception such as a non-numeric value, falls through to true.
        /// </summary>
        public bool IsSingleFightEnabled()
        {
            try
            {
                SwrveResourceManager resMan = SwrveComponent.Instance.SDK.ResourceManager;
                SwrveResource res = resMan.GetResource("SingleKaijuFight");
                if (res != null && res.Attributes != null)
                {
                    string key = "IsEnabled";
                    if (res.Attributes.ContainsKey(key))
                    {
                        int isEnabled = Convert.ToInt32(res.Attributes[key]);
                        return (isEnabled == 0) ? false : true;
                    }
                }
            }
            catch (Exception e)
            {
                Util.LogWarning("Something went wrong trying to get SingleKaijuFight resource from Swrve");
                Util.LogWarning(e.ToString());
            }

            return true;
        }

        /// <summary>
        /// Clickable buttons sit on a child of each clone, so the match is against the clicked
        /// button's parent. Only endless entries carry a run. The last two characters of the run's
        /// name are parsed as the level index. For example "07" gives 7, while a name ending in
        /// "-1" parses to -1 and is not stored.
        /// </summary>
        public void OnWorldRunBtn()
        {
            UIButton button = UIButton.current;

            if (button == null)
            {
                return;
            }

            selectedRun = null;
            foreach (CityData city in cities)
            {
                if (city == null || city.button == null)
                {
                    continue;
                }

                if (city.button.transform != button.gameObject.transform.parent)
                {
                    continue;
                }

                selectedRun = city.run;

                string number = selectedRun.name;
                number = number.Substring(number.Length - 2);
                int levelIndex = System.Convert.ToInt32(number);
                if (levelIndex < 0)
                    continue;
                GameMgr.GetUDM().SetInt("RunCurrentLevel", levelIndex);
            }

            fsm.SetState("Level");
            NotifyMgr notifyMgr = GameMgr.Instance.GetNotifyMgr();
            if (notifyMgr == null)
            {
                return;
            }
            notifyMgr.PostNotify(NotifyType.HeroUpdated, this);

        }

        public void OnPlayerLevelBtn()
        {
            if (GetUIMgr() != null)
            {
                GetUIMgr().ShowUI("UIChecklist");
            }
        }

        public void OnHQBtn()
        {
            Util.Log("hq!");
            if (GetUIMgr() != null)
            {
                GetUIMgr().ShowUI("UIHQ");
            }
        }
        public void OnNotificationBtn()
        {
        }

        /// <summary>
        /// With isActive true the selected object shows and idle hides; with false they swap back.
        /// </summary>
        void SwitchWorldMapBtnState(WorldMapBtnStates w, bool isActive = true)
        {
            w.idle.SetActive(!isActive);
            w.selected.SetActive(isActive);
        }
        /// <summary>
        /// Shows the selected look for 0.2 seconds through ManualBtnTween.
        /// </summary>
        public void OnFBBtn()
        {
            SwitchWorldMapBtnState(FBBtnStates);
            StartCoroutine(ManualBtnTween(FBBtnStates));
        }

        /// <summary>
        /// Reverts to idle after a scaled-time 0.2-second wait.
        /// </summary>
        IEnumerator ManualBtnTween(WorldMapBtnStates w)
        {
            yield return new WaitForSeconds(.2f);
            SwitchWorldMapBtnState(w, false);
        }

        public void OnMailBtn()
        {
        }



        /// <summary>
        /// Opens feedbackURL and records the feedback choice through UserDataMgr.RateFeedback.
        /// </summary>
        public void OnFeedbackBtn()
        {
            Application.OpenURL(feedbackURL);
            UserDataMgr.RateFeedback();
        }

        /// <summary>
        /// Returns to World. LevelExit hides the panel and re-enables the general buttons.
        /// </summary>
        public void OnLevelXBtn()
        {
            fsm.SetState("World");
        }

        // LEVEL RUN TRIGGERED
        public void OnLevelRunBtn()
        {
            // Hides the panel immediately, resets CurrentEpisode to 0, then starts the pre-run
            // state.
            ToggleLevelGroup(false);

            GameMgr.GetUDM().SetInt("CurrentEpisode", 0); 

            if (GetGameStateMgr() != null)
            {
                GetGameStateMgr().SetState("prerun");
            }
        }

        public void OnLevelCharacterBtn()
        {
        }

        public void OnLevelVehicleBtn()
        {
        }

        // Endless Run triggered
        public void OnEndlessRunBtn()
        {
            UserDataMgr udm = GetUserDataMgr();
            if (udm == null)
            {
                return;
            }

            UIButton button = UIButton.current;

            if (button == null)
            {
                return;
            }

            int runIndex = -1;
            foreach (CityData city in cities)
            {
                if (city == null || city.button == null)
                {
                    continue;
                }

                if (city.fight == null || city.fight.gameObject == null)
                {
                    continue;
                }

                if (city.button.transform != button.gameObject.transform.parent)
                {
                    continue;
                }

                runIndex = city.fight.dataRunIndex;

            }

            if (runIndex < 0)
            {
                return;
            }

            udm.SetInt("RunCurrentLevel", runIndex);
            udm.SetInt("RunLevelTargetDistance", IS_ENDLESS_MODE);

            Util.LogWarning("UI interstitial for Endless mode not yet set; going straight to Run!");

            if (GetGameStateMgr() != null)
            {
                GetGameStateMgr().SetState("prerun");
            }
        }

        /// <summary>
        /// Finds the clicked city. For an open fight it stores RobotCurrentLevel (parsed from the
        /// last two characters of the fight object's name), the run index and the target distance,
        /// then opens UIKaijuSelect in fight mode. Example: a returned distance of 1200 with a
        /// bonus of 300 and the modifier owned gives 1500. A locked or unmatched click opens locked
        /// mode with the last matched fight, or null.
        /// </summary>
        public void OnKaijuBtn()
        {
            UIButton button = UIButton.current;
            if (button == null)
            {
                return;
            }

            DataRobotFight fight = null;

            InventoryMgr im = GetInventoryMgr();
            
            if (im == null)
            {
                return;
            }

            foreach (CityData city in cities)
            {
                if (city == null || city.button == null)
                {
                    continue;
                }

                if (city.fight == null || city.fight.gameObject == null)
                {
                    continue;
                }

                if (city.button.transform != button.gameObject.transform.parent)
                {
                    continue;
                }

                fight = city.fight;

                if (!city.isOpen)
                    continue;

                string number = city.fight.gameObject.name;

                number = number.Substring(number.Length - 2);
                Util.Log(city.fight.gameObject.name);
                Util.Log(number);
                int levelIndex = System.Convert.ToInt32(number);
                if (levelIndex < 0)
                    continue;
                GameMgr.GetUDM().SetInt("RobotCurrentLevel", levelIndex);
                GameMgr.GetUDM().SetInt("RunCurrentLevel", city.fight.dataRunIndex);


                int distance = GSRun.GetDistanceToKaiju(city.fight.gameObject.name, city.fight.baseRunDistanceTarget);

                if (im.HasRunDistanceMod(city.fight))
                {
                    distance += city.fight.bonusDistanceModifier;
                }

                GameMgr.GetUDM().SetInt("RunLevelTargetDistance", distance);

                Hashtable data = new Hashtable();
                data.Add("mode", KaijuSelectMode.fight);
                data.Add("datarobotfight", city.fight);
                GetUIMgr().ShowUI("UIKaijuSelect", data);


                return;
            }

            if (GetUIMgr() != null)
            {
                Hashtable data = new Hashtable();
                // Kaiju select
                data.Add("mode", KaijuSelectMode.locked);
                data.Add("datarobotfight", fight);
                GetUIMgr().ShowUI("UIKaijuSelect", data);
            }

        }

        /// <summary>
        /// Opens the quit prompt rather than changing state directly.
        /// </summary>
        public void OnExitBtn()
        {
            UIMgr uiMgr = GetUIMgr();
            if (uiMgr != null)
            {
                uiMgr.ShowUI("UIQuitPrompt");
            }
        }

        public void OnSettingsBtn()
        {
            if (GetUIMgr() == null)
                return;

            GetUIMgr().ShowUI("UISettings");
        }

        /// <summary>
        /// Highlights the store button briefly, then opens the character store.
        /// </summary>
        public void OnStoreBtn()
        {
            if (GetUIMgr() == null)
                return;

            SwitchWorldMapBtnState(storeBtnStates);
            StartCoroutine(ManualBtnTween(storeBtnStates));
            GetUIMgr().ShowUI("UIStoreCharacter");
        }
        /// <summary>
        /// Same brief highlight as the store, for the comics button.
        /// </summary>
        public void OnComicsBtn()
        {
            if (GetUIMgr() == null)
                return;

            SwitchWorldMapBtnState(comicsBtnStates);
            StartCoroutine(ManualBtnTween(comicsBtnStates));
            GetUIMgr().ShowUI("UIHQComics");
        }

        // Launch pause menu
        public override void OnAltitudeBar()
        {

            UIMgr uiMgr = GetUIMgr();
            if (uiMgr != null)
            {
            }


            NotifyMgr notifyMgr = GetNotifyMgr();
            if (notifyMgr != null)
            {
                notifyMgr.PostNotify(NotifyType.PauseGame, this);
            }
        }

        public void OnLevelUp(Notify n)
        {
            // Same rebuild as OnFinishedShow, run again because the new level can open fights. The
            // refresh flag makes existing buttons redraw their locked state.
            ClearCitiesData();
            InitFights();
            InitRuns();

            // Important
            refreshCityButtons = true;
            CheckShowWarning();
        }

        public void OnPrizesBtn()
        {
            if (GetUIMgr() != null)
            {
                GetUIMgr().ShowUI("UIPrizeList");
            }
        }

        public void OnWinnersBtn()
        {
            if (GetUIMgr() != null)
            {
                GetUIMgr().ShowUI("UIWinnersList");
            }
        }

        #region FSM
        /// <summary>
        /// Shows news, hides the level panel and world buttons. InitUpdate then moves to World on
        /// the next FSM update.
        /// </summary>
        void InitEnter()
        {
            NGUITools.SetActive(newsGroup, true);
            NGUITools.SetActive(levelGroup, false);
            HideWorldButtons();
        }

        void InitUpdate()
        {
            fsm.SetState("World");
        }

        /// <summary>
        /// Turns the globe on and forces a full button refresh on the first World update.
        /// </summary>
        void WorldEnter()
        {
            NGUITools.SetActive(newsGroup, true);
            if (GetGlobeController() != null)
            {
                GetGlobeController().enabled = true;
            }

            refreshCityButtons = true;

            if (GetUserDataMgr() == null)
            {
                return;
            }
        }


        void WorldUpdate()
        {
            UpdateWorldButtons();
        }

        /// <summary>
        /// World buttons are not hidden here. In Level they stay where they were, and
        /// ToggleGeneralButtons disables them.
        /// </summary>
        void WorldExit()
        {
            NGUITools.SetActive(newsGroup, false);
            if (GetGlobeController() != null)
            {
                GetGlobeController().enabled = false;
            }
        }

        /// <summary>
        /// Fills the panel from selectedRun and shows the locked or unlocked group by comparing
        /// PlayerLevel with the run's playerLevel. High-score keys use the run name's last two
        /// characters: index 0 reads plain "HighScoreCoins", while 3 reads "HighScoreCoins3".
        /// </summary>
        void LevelEnter()
        {
            if (GetNotifyMgr() != null)
            {
                GetNotifyMgr().PostNotify(NotifyType.UpdateGoals, this);
            }

            ToggleGeneralButtons(false);
            ToggleLevelGroup(true);

            if (selectedRun != null)
            {
                if (runLevelLabel != null)
                {
                    runLevelLabel.text = selectedRun.GetLocName();
                }

                if (runLevelDesc != null)
                {
                    runLevelDesc.text = selectedRun.GetLocDesc();
                }

                if (runLevelSprite != null)
                {
                    if (!string.IsNullOrEmpty(selectedRun.icon))
                    {
                        if (selectedRun.iconAtlas != null)
                        {
                            runLevelSprite.atlas = selectedRun.iconAtlas;
                        }

                        runLevelSprite.spriteName = selectedRun.icon;
                    }
                }

                UserDataMgr udm = GetUserDataMgr();
                if (udm == null)
                {
                    return;
                }

                if (udm.GetInt("PlayerLevel", 0) >= selectedRun.playerLevel)
                {
                    NGUITools.SetActive(levelUnlockedGroup, true);
                    NGUITools.SetActive(levelLockedGroup, false);
                }
                else
                {
                    NGUITools.SetActive(levelLockedGroup, true);
                    NGUITools.SetActive(levelUnlockedGroup, false);
                    lockedRunLevelLabel.text = "LEVEL " + selectedRun.playerLevel.ToString();
                }

                // High scores are keyed by the level index taken from the run name
                string name = selectedRun.name;
                name = name.Substring(name.Length - 2);
                int levelIndex = System.Convert.ToInt32(name);

                string keyCoins = "HighScoreCoins";
                string keyDist = "HighScoreDistance";

                if (levelIndex > 0)
                {
                    keyCoins += levelIndex.ToString();
                    keyDist += levelIndex.ToString();
                }

                if (highScoreCoins != null)
                {
                    int scoreCoins = udm.GetInt(keyCoins, 0);
                    highScoreCoins.text = scoreCoins.ToString() + "(c)";
                }

                if (highScoreDistance != null)
                {
                    int scoreDist = udm.GetInt(keyDist, 0);
                    highScoreDistance.text = scoreDist.ToString() + "m";
                }
            }


        }

        void LevelUpdate()
        {

        }

        void LevelExit()
        {
            // Hides the panel before re-enabling buttons, so the panel's own buttons, now
            // inactive, are not re-enabled here.
            ToggleLevelGroup(false);
            ToggleGeneralButtons(true);
        }

        void QuitEnter()
        {
            // Only hides the level panel. The quit state has no further behavior.
            ToggleLevelGroup(false);
        }

        void QuitUpdate()
        {

        }
        #endregion


    }

}
