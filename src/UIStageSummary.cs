using UnityEngine;
using System.Collections;

namespace LORVINEX
{
	/// <summary>
	/// Result screen shown after a stage; Show reads the param table first and only then sets up
	/// the groups and messages, since both depend on the mode and state read from it.
	/// </summary>
	public class UIStageSummary : UIWinLose
	{
		//
		// VARIABLES 
		//

		// the label for the exp
		public UILabel lblExperience;
		// the lose group that contains the 'continue' button and gamble for the kitten..
		public GameObject loseBtnGroup;

		// contains controls available to those who won the match
		public GameObject winBtnGroup;
		
		// contains the experience bar slider
		public GameObject goXPBar;

		// messages mainly concerning run games
		public GameObject msgRunLose;
		// both messages used for robot gmaes
		public GameObject msgRobotLose;
		public GameObject msgEndless;
		public GameObject msgRobotWin;

		public UILabel kaijuWinLabel;
		
		// these should really be abstracted as a child-parent classes which contains a "groupShow"
		// so we don't have to resort to this kludge
		public GameObject offlineCampaignGroup;
		public GameObject onlineCampaignGroup;
		public GameObject offlineEndlessGroup;
		public GameObject onlineEndlessGroup;

		public UITexture screenshot;

		// whether we should show "share screenshot" to Facebook/Google+
		public GameObject lblShareScreenshot;
		public GameObject spriteSuccessSprite;

		// this is overriden in-code if it already exists; consider reducing scope afterwards
		[Tooltip( "this is overriden in-code if it already exists; consider reducing scope afterwards" )]
		public bool isEndlessMode = true;

		/// <summary>
		/// Static, so the shared flag outlives this screen; it is set false on every Hide and true
		/// only by a share-success notification.
		/// </summary>
		public static bool screenshotShared = false;

		//
		// MONOBHVR
		//

		void OnEnable( )
		{
			if ( GetNotifyMgr() != null )
			{
				GetNotifyMgr().AddListener( NotifyType.LoginFromSummary, OnLogin );
				GetNotifyMgr().AddListener( NotifyType.ScreenshotShareSuccess, OnScreenshotShareSuccess );
			}
		}

		void OnDisable( )
		{
			if ( GetNotifyMgr() != null )
			{
				GetNotifyMgr().RemoveListener( NotifyType.LoginFromSummary, OnLogin );
				GetNotifyMgr().RemoveListener( NotifyType.ScreenshotShareSuccess, OnScreenshotShareSuccess );
			}
		}

		string strGameState;
		string kaijuDefeated;
		bool showDailyReward = false;
		
		public void Update( )
		{
			// The daily reward waits until this screen has focus, so it opens once per showing;
			// the flag is cleared even when no reward object is found.
			if( showDailyReward && haveFocus )
			{
				DailyReward dr = GameMgr.Instance.GetDailyReward( );
				if( dr != null )
				{
					// show
					dr.Show( );	
				}
				showDailyReward = false;
			}
		}
		
		// toggle the 'continue' btn if win/lose
		void ToggleContinueButton( bool hasWon )
		{
			loseBtnGroup.SetActive( !hasWon );
			winBtnGroup.SetActive( hasWon );
		}

		void ToggleContextMsg( string state, bool hasWon = false )
		{
			bool isRun = ( state == "run" );

			if ( msgRunLose != null )
			{
				// Run messages split on mode: endless runs get msgEndless, campaign runs get
				// msgRunLose.
				msgRunLose.SetActive( !isEndlessMode && isRun );
			}

			if ( msgEndless != null )
			{
				msgEndless.SetActive( isEndlessMode && isRun );
			}

			// Both robot messages are needed; if either is unassigned neither is touched and the
			// kaiju label is left as it was.
			if ( msgRobotLose == null || msgRobotWin == null )
				return;

			msgRobotWin.SetActive( hasWon && !isRun );
			msgRobotLose.SetActive( !hasWon && !isRun );

			// The label is only overwritten when a name was passed, so an empty name keeps
			// whatever text the label already had.
			if ( hasWon && !isRun && !string.IsNullOrEmpty( kaijuDefeated ) )
			{
				kaijuWinLabel.text = Util.GetLoc( kaijuDefeated );
			}
		}

		public void OnLogin( Notify n )
		{
			// Endless mode overrides the stored state, so the event name ends in "endless"
			// whatever was passed; robot games add the outcome, e.g. "robotwin".
			string s = strGameState;
			if ( isEndlessMode )
				s = "endless";

			if ( s == "robot" )
			{
				if ( isWin )
					s += "win";
				else
					s += "lose";
			}

			Analytics.EventDataBegin();
			Analytics.EventSetName( "complete.facebook.login." + s );
			Analytics.EventDataEnd();
		}

		void SetupEndlessModeSummary()
		{
			// In endless mode the lose group is shown whatever the outcome; campaign mode then
			// sets it again through ToggleContinueButton.
			loseBtnGroup.SetActive( isEndlessMode );			
			bool isConnectedToGPOnline = GPHelper.IsLoggedIn();

			if ( offlineEndlessGroup != null )
			{
				offlineEndlessGroup.SetActive( !isConnectedToGPOnline && isEndlessMode );
			}

			if ( onlineEndlessGroup != null )
			{
				onlineEndlessGroup.SetActive( isConnectedToGPOnline && isEndlessMode );
			}
		}

		void SetupCampaignModeSummary()
		{
			bool isConnectedToOnline = FBHelper.IsLoggedIn();

			if ( offlineCampaignGroup != null )
			{
				offlineCampaignGroup.SetActive( !isConnectedToOnline && !isEndlessMode );
			}

			if ( onlineCampaignGroup != null )
			{
				onlineCampaignGroup.SetActive( isConnectedToOnline && !isEndlessMode );
			}
		}

		//
		// VIRTUALS
		//
		public override void Show( Hashtable param )
		{
			// show the amount of experience we got this match
			int p = GameMgr.GetUDM().GetInt( "BufferedExperience", 0 );
			lblExperience.text = p.ToString( ) + "xp";

			if ( goXPBar != null )
			{
				// experience bar requires initialization
				ExperienceBar xp = goXPBar.GetComponent<ExperienceBar>( );
				if ( xp != null )
				{
					xp.Initialize( );
				}

				goXPBar.SetActive( true );
			}

			// Zero experience starts no tutorial; the amount shown comes from stored data, not
			// from the param table.
			if ( p > 0 )
			{
				// we've gained experience, notify that tutorial has begun
				GameMgr.Instance.GetTutorialMgr().StartTutorial( "_DataExperienceTutorial" );
			}

			// Keys that are missing leave the previous value in place, so the state and mode from
			// an earlier showing carry over unless they are passed again.
			if ( param.ContainsKey( "isendlessmode" ) )
			{
				isEndlessMode = (bool) param[ "isendlessmode" ];
			}

			if ( param.ContainsKey( "gamestate" ) )
			{
				strGameState = (string) param[ "gamestate" ];
			}

			if ( param.ContainsKey ( "kaijuname" ) )
			{
				kaijuDefeated = (string) param[ "kaijuname" ];
			}

			SetupEndlessModeSummary();
			SetupCampaignModeSummary();

			// win message etc
			if ( !isEndlessMode )
			{
				if ( param.ContainsKey( "iswin" ) )
				{
					// With no "iswin" key a campaign result counts as a loss; in endless mode
					// isWin is not set here and keeps its earlier value.
					isWin = (bool) param[ "iswin" ];
				}
				else
				{
					isWin = false;
				}

				ToggleContinueButton( isWin );
			}
			else
			{
				winBtnGroup.SetActive(false);
			}

			// context message
			if ( !string.IsNullOrEmpty( strGameState ) )
			{
				ToggleContextMsg( strGameState, isWin );
			}

			// The base Show runs last, after every group has been set for this result.
			base.Show( param );
		}



		public override void OnFinishedShow( )
		{
			base.OnFinishedShow();
			
			if( GameMgr.Instance != null )
			{
				DailyReward dr = GameMgr.Instance.GetDailyReward( );
				if( dr != null )
				{
					// Only the flag is set here; Update opens the reward once the screen has
					// focus.
					if(dr.Exists( ) != false )
					{
						showDailyReward = true;
					}	
				}
			}
			
			if( GetUserDataMgr( ) != null )
			{
				GetUserDataMgr( ).UpdateHighScore( );
			}

			if( screenshot != null )
			{
				screenshot.mainTexture = GameMgr.Instance.GetScreenshotTaker( ).GetScreenshotTexture( );
			}
		
		}

		public override void Hide( )
		{
			if ( goXPBar != null )
			{
				goXPBar.SetActive( false );
			}

			if ( msgRunLose != null && msgRobotWin != null && msgRobotLose != null )
			{
				msgRunLose.SetActive( false );
				msgRobotWin.SetActive( false );
				msgRobotLose.SetActive( false );
			}

			// Cleared so a later win without a "kaijuname" key does not show the last kaiju
			// defeated.
			kaijuDefeated = string.Empty;

			ToggleScreenshotShareBtn( false );

			base.Hide();
		}

		public void OnScreenshotShareSuccess( Notify n )
		{
			ToggleScreenshotShareBtn( true );
		}

		void ToggleScreenshotShareBtn( bool t )
		{
			spriteSuccessSprite.SetActive( t );

			if ( lblShareScreenshot != null )
			{
				lblShareScreenshot.SetActive( !t );
			}

			screenshotShared = t;
		}

		//
		// CLICK HANDLERS
		//

		// OnClick( "Retry" )
		public void OnRetry( )
		{
			if ( !CanClickButtons() )
				return;

			Hashtable h = new Hashtable();
			
			// set the revive is expired to be true
			h.Add ( "reviveexpired", true );
			
			// send to UserSummary notification..
			NotifyMgr nm = GetNotifyMgr();
			if ( nm != null )
			{
				nm.PostNotify( NotifyType.UIPauseRetry, this, h );
			}

			Hide();
		}

		// OnClick( "Map" )
		public void OnMap( )
		{
			if ( !CanClickButtons() )
				return;
			
			// send to UserSummary notification..
			NotifyMgr nm = GetNotifyMgr();
			if ( nm != null )
			{
				nm.PostNotify( NotifyType.UISummaryContinue, this );
			}
			
			Hide();
		}

		//
		// GOOGLE PLAY
		//

		public void OnGooglePlayConnect()
		{
			// The groups are rebuilt whether login succeeds or fails, so they follow the real
			// login state.
			GPHelper.LogIn
			( delegate( bool success ) 
			 {					
				SetupEndlessModeSummary();
			} 
			);
		}

		public void OnGooglePlayLeaderboard( )
		{
			GPHelper.ShowLeaderboardUI();
		}
	}
}
