/*
 * Runs a tabbed character store screen and switches a separate hero sprite camera on or off,
 * depending on which tab group is current. Show calls the base and then Setup, which finds the
 * camera and builds the groups list once. OnFinishedShow sets up the current tab's display, runs
 * the tab-change logic and sets fromShow; Hide clears it. A TutorialStoreOpen notification sets
 * wasTutorialTriggered and jumps to the tab whose group is tutorialGroupFocus, where it selects
 * the item whose iapID matches storeItemTutorialFocus. While that flag is set, losing focus keeps
 * the camera on, and the next focus gain only clears the flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LORVINEX 
{
	public class UIStoreChar : UITabbed 
	{
		//
		// CONSTANTS
		//
		private const string HERO_GROUP_NAME	= "HeroesGroup";
		/// <summary>
		/// These names are compared with GameObject names of the tab groups, so renaming a group in
		/// the scene silently changes the camera and first-item behaviour.
		/// </summary>
		private const string MINION_GROUP_NAME	= "OutfitsGroup";
		private const string SKIN_GROUP_NAME	= "SkinsGroup";
		
		//
		// VARIABLES
		//
		/// <summary>
		/// Item groups will be derived from these
		/// </summary>
		[Tooltip( "Item groups will be derived from these" )]
		public UICharStoreItemDisplay[]	displays;
		public Camera 					heroSpriteCamera;

		/// <summary>
		/// If not null, will be the focus of the Store tutorial
		/// </summary>
		[Tooltip ( "If not null, will be the focus of the Store tutorial" )]
		public UICharStoreItem			storeItemTutorialFocus;
		/// <summary>
		/// put the group the tab will be in here
		/// </summary>
		[Tooltip( "put the group the tab will be in here" )]
		public UIWidget					tutorialGroupFocus;

		//
		// PRIVATES
		//
		private GameObject 											heroSpriteCamObj;
		
		/// <summary>
		/// Filled once by Setup from the parents of displays and never rebuilt; SelectTutorialItem
		/// only checks that it is non-null.
		/// </summary>
		private System.Collections.Generic.List<UICharStoreItemGroup> 		groups;
		
		/// <summary>
		/// True from OnFinishedShow until Hide; OnGainFocus re-initialises the current display only
		/// while it is set.
		/// </summary>
		private bool 			fromShow;
		/// <summary>
		/// Set by the tutorial notification; the next OnGainFocus clears it instead of touching the
		/// camera.
		/// </summary>
		private bool			wasTutorialTriggered;
		
		//
		// MONOBHVR
		//
		void Awake( )
		{
			// Registered in Awake and removed in OnDestroy, so the tutorial notification is heard
			// even while the screen is hidden.
			AddListeners( );
		}

		void OnDestroy( )
		{
			RemoveListeners( );
		}

		//
		// IOVERRIDERS
		//
		public override void Show( Hashtable param )
		{
			base.Show( param );
			// Setup runs after base.Show, so the camera and groups exist before OnFinishedShow
			// uses heroSpriteCamera.
			Setup( );
		}
		
		protected override void SetupTabs( )
		{
			SetupTabs( false );
		}
		
		public override void OnFinishedShow( )
		{
			base.OnFinishedShow();
			
			// init display
			UICharStoreItemDisplay disp = currTab.group.gameObject.GetComponent<UICharStoreItemDisplay>( );
			if( disp != null )
			{
				disp.InitDisplay( heroSpriteCamera );
			}
		
			// Re-applies the camera state and display for whichever tab is current after the show
			// completes.
			OnTabChanged( );
		
			if( wasTutorialTriggered )
			{
				// A tutorial request that came in earlier is applied again now that the screen has
				// finished showing.
				SelectTutorialItem( );
			}

			fromShow = true;
		}
		
		public override void Hide( )
		{
			base.Hide( );
			
			HideDisplays( );
			
			// remove non-hero sprites
			SetCamera( false );
			
			fromShow = false;
		}
		
		protected override void OnGainFocus( )
		{
			base.OnGainFocus( );
			
			if( fromShow == true && !wasTutorialTriggered )
			{
				UICharStoreItemDisplay cur = currTab.group.gameObject.GetComponentInChildren<UICharStoreItemDisplay>( );
				if( cur == null )
					return;
					
				// Hero, outfit and skin tabs turn the camera on; every other tab turns it off.
				if( DoesUseHeroCamera( currTab.group.gameObject.name ) == false )
				{
					SetCamera( false );
				}
				else
				{
					SetCamera( true );
				}
				
				cur.InitDisplay( heroSpriteCamera );
			}
			else
			{
				// Also runs when fromShow is false; in either case it leaves the camera untouched.
				wasTutorialTriggered = false;
			}
		}
		
		protected override void OnLoseFocus( )
		{
			base.OnLoseFocus( );
			// During a tutorial the camera stays on across the focus change.
			if( wasTutorialTriggered == false )
			{
				SetCamera( false );
			}
		}
		
		public override void OnTabChanged( )
		{
			base.OnTabChanged( );
			
			if( currTab == null )
				return;
				
			if( DoesUseHeroCamera( currTab.group.gameObject.name ) == false )
			{
				SetCamera( false );
			}
			else
			{
				SetCamera( true );
			}
			
			UICharStoreItemDisplay cur = currTab.group.gameObject.GetComponentInChildren<UICharStoreItemDisplay>( );
			if( cur == null )
				return;
				
			UICharStoreItemDisplay prev = null;
			// if it's not just a showing, 
			if( prevTab != null )
			{
				prev = prevTab.group.gameObject.GetComponentInChildren<UICharStoreItemDisplay>( );
			}				
			
			// remove active items
			if( prev != null )
			{
				// The previous tab's display is hidden before the new one is initialised.
				prev.OnHide( );
			}
			
			if( IsShowing( ) == false )
			{
				// display new ones
				cur.InitDisplay( heroSpriteCamera );
				// Reached only when IsShowing() returns false, so during showing the display is
				// set up by OnFinishedShow instead.
				cur.InitFirstItem( );
			}
		}
		
		//
		// TUTORIAL HANDLERS
		//
		void OnTutorialStoreOpen( Notify n )
		{
			// Without a focus item the flag is not set, and nothing changes.
			if( storeItemTutorialFocus == null )
			{
				Util.LogWarning( "Tutorial Store: no focus" );
				return;
			}
			
			wasTutorialTriggered = true;
			SelectTutorialItem( );
		}
		
		private void SelectTutorialItem( )
		{
			if( tutorialGroupFocus == null )
			{
				Util.LogWarning( "tutorialGroupFocus is null! aborting" );
				return;
			}
			
			TabData newTd = null;
			foreach( TabData td in tabs )
			{
				if( td == null )
				{
					continue;
				}
				
				if( td.group == null )
				{
					continue;
				}
				
				// Tabs are matched by reference to the assigned widget, not by name.
				if( td.group == tutorialGroupFocus )
				{
					newTd = td;
					break;
				}
			}
			
			// change tabs
			prevTab = currTab;
			currTab = newTd;
			
			ToggleTab(  prevTab, false );
			ToggleTab(  currTab, true );
			
			OnTabChanged( );
			
			if( groups == null )
			{
				Util.LogWarning( "UIStoreChar: Item groups wasn't properly set up; aborting" );
				return;
			}
			
			UICharStoreItem foundItem = null;
			UICharStoreItemGroup group = null;
			
			group = newTd.group.GetComponent<UICharStoreItemGroup>( );
			if( group != null )
			{
				foundItem = group.GetItemInGroup( storeItemTutorialFocus.iapID );
				
			}

			if( foundItem == null || group == null )
			{
				Util.LogWarning( "FOCUS ITEM NOT FOUND" );
				return;
			}
			
			foundItem.SelectItem( );
		}
	
		//
		// OTHER
		// 
		private void SetCamera( bool state )
		{
			if( heroSpriteCamObj == null )
				return;
			
			if( heroSpriteCamera == null )
				return;
				
			// Only flips state on a change; the Camera component's enabled flag is kept in step
			// with its object's active state.
			if( heroSpriteCamObj.active != state )
			{
				heroSpriteCamera.enabled = state;
				heroSpriteCamObj.SetActive( state );
			}
			
			// remove non-hero sprites
			if( currTab == null )
				return;
			// On every tab other than HeroesGroup, each descendant named "PlayerSprite" is
			// deactivated, even on outfit and skin tabs where the camera stays on.
			if( currTab.group.name != HERO_GROUP_NAME )
			{
				Transform[] trans = heroSpriteCamObj.transform.GetComponentsInChildren<Transform>( );
				foreach( Transform tr in trans )
				{
					GameObject go = tr.gameObject;
					if( go.name == "PlayerSprite" )
					{
						go.SetActive( false );
					}
				}	
			}
		}
		
		private void Setup( )
		{
			// Without an inspector reference, the camera is looked up by the object name
			// "HeroSpriteCamera"; either path leaves heroSpriteCamObj and heroSpriteCamera set
			// together.
			if( heroSpriteCamera == null )
			{
				Util.LogWarning( "HeroSpriteCamera not initialized; using Find" );
				heroSpriteCamObj = GameObject.Find( "HeroSpriteCamera" );
				if( heroSpriteCamObj == null )
				{
					return;
				}
				heroSpriteCamera = heroSpriteCamObj.camera;
				if( heroSpriteCamera == null )
				{
					return;
				}
			}
			else
			{
				heroSpriteCamObj = heroSpriteCamera.gameObject;
				if( heroSpriteCamObj == null )
				{
					return;
				}
			}
		
			if( displays == null )
				return;
			
			// Each display adds its nearest parent group, so two displays under one group add that
			// group twice; null displays and displays with no group are skipped.
			if( groups == null )
			{
				groups = new List<UICharStoreItemGroup>( );
				foreach( UICharStoreItemDisplay disp in displays )
				{
					if( disp == null )
					{
						continue;
					}
					
					GameObject go = disp.gameObject;
					if( go == null )
						continue;
					
					UICharStoreItemGroup group = go.GetComponentInParent<UICharStoreItemGroup>( );
					if( group == null )
						continue;
					
					groups.Add( group );
				}
			}
		
		}
		
		private void InitFirstItems( )
		{
			foreach( UICharStoreItemDisplay d in displays )
			{
				// check if this one exists in the display list;
				if( d.transform.parent.name == HERO_GROUP_NAME
					|| d.transform.parent.name == MINION_GROUP_NAME )
				{
					d.InitFirstItem( );
				}
			}
		}
		
		private void HideDisplays( )
		{
			foreach( UICharStoreItemDisplay d in displays )
			{
				d.OnHide( );
			}
		}

		private void AddListeners( )
		{
			NotifyMgr nm = GetNotifyMgr( );
			if( nm == null )
				return;
				
			nm.AddListener( NotifyType.TutorialStoreOpen, OnTutorialStoreOpen );
		}
		
		private void RemoveListeners( )
		{
			NotifyMgr nm = GetNotifyMgr( );
			if( nm == null )
				return;
				
			nm.RemoveListener( NotifyType.TutorialStoreOpen, OnTutorialStoreOpen );
		}
		
		private bool DoesUseHeroCamera( string tabName )
		{
			if( string.IsNullOrEmpty( tabName ) )
			{
				return false;
			}
			
			// Exact, case-sensitive match: "SkinsGroup" gives true, while "skinsgroup", "" or null
			// give false.
			if( tabName == HERO_GROUP_NAME ||
				tabName == MINION_GROUP_NAME ||
				tabName == SKIN_GROUP_NAME )
			{
				return true;
			}
			
			return false;
		}
	}
}
