/*
 * Exercises the coin, character and old character stores, with the world map already up since the
 * tests click its buttons without booting. The constructor subscribes to the purchase, store-buy
 * and hide notifications, and Posted turns the recorded list into strings so a test can assert the
 * exact sequence. Open clicks, then waits until the screen has focus and has finished showing;
 * OpenCoinStore also returns the coin store component for direct calls. Assertions read user data,
 * which objects are active, the focus, the event log and the platform server's record of served
 * requests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The stores from the world map, with the platform server stand-in on a free port.</summary>
	public class StoreTests : PlatformTestBase
	{
		/// <summary>
		/// Button names under the gems tab are product ids, so appending the last part, such as
		/// "gems1" or "convert1", gives a button's path.
		/// </summary>
		const string GemsTab = "UI Root/UIStoreCoins/GemsTab/com.altitude.lorvinex.";
		const string Doubler = "com.altitude.lorvinex.coindoubler";

		public StoreTests()
		{
			// Subscribing in the constructor captures everything from the test's start, so the
			// sequence asserts compare the full list.
			Listen(NotifyType.PurchaseFail, NotifyType.PurchaseSuccess, NotifyType.StoreBuySuccess, NotifyType.UIHideFinished);
		}

		/// <summary>The notifications so far, a hidden screen as "hidden " and its name.</summary>
		IEnumerable<string> Posted => posted.Select(n => n.type == NotifyType.UIHideFinished ? "hidden " + n.data["name"] : n.type.ToString());

		static GameObject Ui(string name) => Commands.FindPath("UI Root/" + name);

		/// <summary>
		/// activeInHierarchy is false when any parent is off, so a child inside a hidden group
		/// counts as inactive.
		/// </summary>
		static bool Active(string path) => Commands.FindPath(path).activeInHierarchy;

		/// <summary>Clicks a button, then runs frames until the focused screen has finished showing.</summary>
		static void Open(string click, string screen)
		{
			Click(click);
			Shown(screen, 900);
		}

		static UIStoreCoins OpenCoinStore()
		{
			Open("UI Root/UIWorldMap/OnCoinsStore", "UIStoreCoins");
			return Ui("UIStoreCoins").GetComponent<UIStoreCoins>();
		}

		[Fact]
		public void TheCoinStoreOpensFromTheMapAndTheReviveAndShowsTheDoubler()
		{
			OpenCoinStore();
			Assert.True(Active("UI Root/UIStoreCoins/CoinDoublerSell"));
			Assert.False(Active("UI Root/UIStoreCoins/CoinDoublerBought"));
			Open("UI Root/UIStoreCoins/OnCancel", "UIWorldMap");

			GameMgr.Instance.GetInventoryMgr().AddItem(Doubler);
			GameMgr.Instance.GetUIMgr().ShowUI("UIRevive");
			Until(() => Ui("UIRevive").GetComponent<UIBase>().CanClickButtons());
			Open("UI Root/UIRevive/OnCoinsStore", "UIStoreCoins");
			// Owning the doubler swaps which of the two objects is active when the store shows
			// again.
			Assert.False(Active("UI Root/UIStoreCoins/CoinDoublerSell"));
			Assert.True(Active("UI Root/UIStoreCoins/CoinDoublerBought"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void AGemsPackIsAnsweredUnpaid()
		{
			OpenCoinStore();
			Click("UI Root/UIStoreCoins/Tabs/GemsTabBtn");
			Click(GemsTab + "gems1");
			Commands.Run("frames 10");
			// Exactly a failure, then the blocker's hide, in that order, and no success.
			Assert.Equal(new[] { "PurchaseFail", "hidden UIStoreBlocker" }, Posted);
			Assert.Equal("UIStoreCoins", Focus());
			Assert.Equal(0, Udm.GetInt("TotalGems", 0));
			Assert.Contains("store.purchase.fail", File.ReadAllText(Path.Combine(Application.persistentDataPath, "swrve_events.log")));
		}

		[Fact]
		public void ConvertingGemsSpendsThemAndCountsTheCoinsUpKeepsThemWhenCutShortAndWithoutEnoughGemsChangesNothing()
		{
			Udm.SetInt("TotalGems", 9);
			OpenCoinStore();
			Click("UI Root/UIStoreCoins/Tabs/GemsTabBtn");
			Click(GemsTab + "convert1");
			Commands.Run("frames 20");
			Assert.Empty(Posted);
			Assert.Equal(9, Udm.GetInt("TotalGems", 0));
			Assert.Equal(0, Udm.GetInt("TotalCoins", 0));

			// With 9 gems convert1 posted nothing and changed nothing; with 25 it costs 10 (25 -
			// 10 = 15) and counts the coins up over frames, starting below 1000 and reaching 1000
			// after 20.
			Udm.SetInt("TotalGems", 25);
			Click(GemsTab + "convert1");
			Assert.Equal(new[] { "StoreBuySuccess" }, Posted);
			Assert.Equal(15, Udm.GetInt("TotalGems", 0));
			Assert.InRange(Udm.GetInt("TotalCoins", 0), 1, 999);
			Commands.Run("frames 20");
			Assert.Equal(1000, Udm.GetInt("TotalCoins", 0));
			Assert.Contains("TotalCoins=\"1000(c)\"", Show());

			// Two quick conversions, the store closed before they have counted up: every coin is kept.
			Udm.SetInt("TotalGems", 20);
			Click(GemsTab + "convert1");
			Commands.Run("frames 3");
			Click(GemsTab + "convert1");
			Click("UI Root/UIStoreCoins/OnCancel");
			Commands.Run("frames 30");
			// Two conversions of 10 gems use all 20, and 1000 already held plus 2 x 1000 gives
			// 3000 even though the store closed mid count.
			Assert.Equal(new[] { 0, 3000 }, new[] { Udm.GetInt("TotalGems", 0), Udm.GetInt("TotalCoins", 0) });
		}

		[Fact]
		public void RestoreTakesTheBlockerDownWhenBillingAnswers()
		{
			OpenCoinStore();
			Commands.Run("click UI Root/UIStoreCoins/OnRestore");
			// Checked before any frame runs: the blocker is already hiding, and after 10 frames
			// its hide is the only notification.
			Assert.True(Ui("UIStoreBlocker").GetComponent<UIBase>().IsHiding());
			Commands.Run("frames 10");
			Assert.Equal(new[] { "hidden UIStoreBlocker" }, Posted);
			Assert.Equal("UIStoreCoins", Focus());
		}

		[Fact]
		public void ACompletedPurchaseIsRefusedAtReceiptVerification()
		{
			OpenCoinStore();
			Unibiller.CompletePurchaseForTest("com.altitude.lorvinex.gems1", "{\"json\":\"{}\",\"signature\":\"sig\"}");
			Until(() => Posted.Contains("PurchaseFail"));
			// The receipt reached the verify path and got a 200, yet the purchase still ends in
			// PurchaseFail, with no gems and no transaction log.
			Assert.EndsWith("-> 200", Served("/iap/purchase/verify/"));
			Assert.Equal(0, Udm.GetInt("TotalGems", 0));
			Assert.DoesNotContain("PurchaseSuccess", Posted);
			Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "transactions.log")));
		}

		[Fact]
		public void TheCharacterStoreSwitchesTabsTheHeroCameraAndFocusesTheTutorialItem()
		{
			Open("UI Root/UIWorldMap/OnStoreBtn", "UIStoreCharacter");
			const string store = "UI Root/UIStoreCharacter/";
			UIStoreChar sc = Ui("UIStoreCharacter").GetComponent<UIStoreChar>();
			Assert.True(Active(store + "HeroesGroup/Heroes0/Selected"));
			Assert.True(sc.heroSpriteCamera.enabled && sc.heroSpriteCamera.gameObject.activeSelf);

			Commands.Run("click " + store + "Tabs/ItemsTab");
			Assert.False(Active(store + "HeroesGroup"));
			Assert.True(Active(store + "ItemsGroup/Items0/Selected"));
			// The items tab both disables the hero camera and deactivates its object; the skins
			// tab turns it back on.
			Assert.False(sc.heroSpriteCamera.enabled || sc.heroSpriteCamera.gameObject.activeSelf);
			Commands.Run("click " + store + "Tabs/SkinsTab");
			Assert.True(Active(store + "SkinsGroup/Skins0/Selected"));
			Assert.True(sc.heroSpriteCamera.enabled);

			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.TutorialStoreOpen, this);
			// The tutorial notification moves the selection to the second outfit and hides the
			// skins group, without any frame in between.
			Assert.True(Active(store + "OutfitsGroup/Outfits1/Selected"));
			Assert.False(Active(store + "OutfitsGroup/Outfits0/Selected"));
			Assert.False(Active(store + "SkinsGroup"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheOldStoreSwitchesPanelsOnlyAfterItsFirstShow()
		{
			const string old = "UI Root/UIStoreChar_old/";
			Commands.Run("call \"UI Root\" ShowUI UIStoreChar_old");
			Commands.Run("click " + old + "OnTabWeapon");
			// Clicked straight after ShowUI, the weapon tab is ignored; after 10 frames the same
			// click switches panels and sets the title.
			Assert.True(Active(old + "TabChar"));
			Assert.False(Active(old + "TabWeapon"));

			Commands.Run("frames 10");
			Commands.Run("click " + old + "OnTabWeapon");
			Assert.False(Active(old + "TabChar"));
			Assert.True(Active(old + "TabWeapon"));
			Assert.Equal("WEAPONS", Ui("UIStoreChar_old").GetComponent<UIStoreChar_old>().titleLabel.text);
		}

		/// <summary>From 100 to 106: TotalCoins takes each new whole value; the sound plays at 101 and 104.</summary>
		[Fact]
		public void TheCoinCountUpWritesEveryWholeStepAndSoundsEveryThird()
		{
			UIStoreCoins co = OpenCoinStore();
			AudioSource[] sfx = GameObject.Find("AudioMgrObj").GetComponentsInChildren<AudioSource>();
			List<int> written = new List<int>(), sounded = new List<int>();
			foreach (float v in new[] { 101.2f, 101.8f, 102.5f, 103.1f, 104f, 105.9f, 106f })
			{
				// A fresh clip for each step means a lastOneShot match can only come from that
				// step's call.
				co.coinsCountUp.clip = new AudioClip();
				co.TweenCoinsCB(v);
				written.Add(Udm.GetInt("TotalCoins", 0));
				if (sfx.Any(s => s.lastOneShot == co.coinsCountUp.clip))
					sounded.Add((int)v);
			}
			// TotalCoins takes the whole part of each value (105.9 gives 105), and the sound plays
			// at 101 and then three steps on at 104.
			Assert.Equal(new[] { 101, 101, 102, 103, 104, 105, 106 }, written);
			Assert.Equal(new[] { 101, 104 }, sounded);
		}
	}
}
