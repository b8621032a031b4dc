// The store screens' parts: the character store (item groups behind tab buttons, the hero camera), the
// coin store (pack buttons from Resources/Store.json, the doubler's groups, restore behind the blocker) and
// the old five-panel store; and the scene's bindings that open a screen by name and buy a pack.
using System.Collections.Generic;
using LORVINEX;
using UnityEngine;

namespace LorvinexHost
{
	/// <summary>
	/// The scene's binding of a click to UIMgr.ShowUI: Show opens screen; ShowUI opens the screen
	/// named (on the UI root, for screens no code opens: call "UI Root" ShowUI UIStoreChar_old).
	/// </summary>
	public class ShowScreen : MonoBehaviour
	{
		public string screen;

		public void Show()
		{
			ShowUI(screen);
		}

		public void ShowUI(string name)
		{
			GameMgr.Instance.GetUIMgr().ShowUI(name);
		}
	}

	/// <summary>The scene's binding of a coin store pack's click to UIStoreCoins.OnBuy with the pack's id.</summary>
	public class BuyPack : MonoBehaviour
	{
		public UIStoreCoins store;
		public string id;

		public void Buy()
		{
			store.OnBuy(id);
		}
	}

	public static partial class Scene
	{
		/// <summary>
		/// One group per tab; the first three show the hero camera, Items does not. Each group holds
		/// two items (a label and a selected mark); the tutorial focuses the second outfit.
		/// </summary>
		static void StoreChar(UIStoreChar sc)
		{
			GameObject go = sc.gameObject;
			List<UIWidget> groups = new List<UIWidget>();
			List<UICharStoreItemDisplay> displays = new List<UICharStoreItemDisplay>();
			foreach (string name in new[] { "HeroesGroup", "OutfitsGroup", "SkinsGroup", "ItemsGroup" })
			{
				UIWidget group = Widget(go, name, false);
				Add<UICharStoreItemGroup>(group.gameObject);
				displays.Add(Add<UICharStoreItemDisplay>(group.gameObject));
				string kind = name.Replace("Group", "");
				for (int i = 0; i < 2; i++)
				{
					GameObject item = Obj(kind + i, group.gameObject, false);
					Label(item, "Name", kind.ToUpper() + " " + i);
					UICharStoreItem ci = Add<UICharStoreItem>(item);
					ci.iapID = "com.altitude.lorvinex." + kind.ToLower() + i;
					ci.selectedMark = Label(item, "Selected", "SELECTED").gameObject;
					ci.selectedMark.SetActive(false);
				}
				groups.Add(group);
			}
			sc.tabGroups = groups.ToArray();
			sc.displays = displays.ToArray();
			sc.heroSpriteCamera = heroSpriteCamera;
			sc.tutorialGroupFocus = groups[1];
			sc.storeItemTutorialFocus = groups[1].GetComponentsInChildren<UICharStoreItem>(true)[1];
			TabButtons(sc, "HeroesTab", "OutfitsTab", "SkinsTab", "ItemsTab");
			HandlerButtons(sc, go, true);
		}

		/// <summary>A button per pack of Resources/Store.json (named by its id, labelled with its price) in its tab.</summary>
		static void StoreCoins(UIStoreCoins co)
		{
			GameObject go = co.gameObject;
			co.tabGroups = new[] { Widget(go, "CoinsTab", false), Widget(go, "GemsTab", false) };
			TabButtons(co, "CoinsTabBtn", "GemsTabBtn");
			ResourcesStore store = Resources.Load<ResourcesStore>("Store");
			foreach (ResourcesStore.Info info in store != null ? store.infos : new ResourcesStore.Info[0])
			{
				if (info.numCoins == 0 && info.numGems == 0)
				{
					continue; // the doubler: its groups below
				}
				string text = info.type == ResourcesStore.Type.Convert ? info.numGems + "(g) > " + info.numCoins + "(c)"
					: info.type == ResourcesStore.Type.Gems ? info.numGems + "(g)" : info.numCoins + "(c)";
				UILabel pack = Label(co.tabGroups[info.type == ResourcesStore.Type.IAP_Coins ? 0 : 1].gameObject, info.idIAP, text);
				BuyPack buy = Add<BuyPack>(pack.gameObject);
				buy.store = co;
				buy.id = info.idIAP;
				Add<UIButton>(pack.gameObject).onClick.Add(new EventDelegate(buy, "Buy"));
			}
			co.coinsDisplay = Widget(go, "CoinsDisplay");
			PrefsLabel(go, "TotalCoins", "", "(c)");
			PrefsLabel(go, "TotalGems", "", "(g)");
			co.coinsCountUp = new InfoClip();
			co.coinsCountUp.clip = new AudioClip();
			co.groupCoinDoublerSell = Widget(go, "CoinDoublerSell");
			Label(co.groupCoinDoublerSell.gameObject, "Doubler", "COIN DOUBLER: BUY");
			co.groupCoinDoublerBought = Widget(go, "CoinDoublerBought", false);
			Label(co.groupCoinDoublerBought.gameObject, "Doubler", "COIN DOUBLER: OWNED");

			// Restore puts the blocker up first; the billing answer takes it down.
			UIButton restore = Button(go, "OnRestore", null, null);
			ShowScreen blocker = Add<ShowScreen>(restore.gameObject);
			blocker.screen = "UIStoreBlocker";
			restore.onClick.Add(new EventDelegate(blocker, "Show"));
			restore.onClick.Add(new EventDelegate(co, "OnRestore"));
			HandlerButtons(co, go, true);
		}

		/// <summary>The five panels, each with its label; the tab and restore buttons come from the handlers.</summary>
		static void StoreCharOld(UIStoreChar_old old)
		{
			GameObject go = old.gameObject;
			old.titleLabel = Label(go, "Title");
			old.toggleDefault = Add<UIToggle>(go);
			string[] tabs = { "Char", "Weapon", "Power", "Vehicle", "Item" };
			foreach (string t in tabs)
			{
				GameObject panel = Obj("Tab" + t, go);
				Add<UIPanel>(panel);
				Label(panel, "Label", t.ToUpper() + " PANEL");
				Set(old, "tab" + t, panel.GetComponent<UIPanel>());
				Set(old, "title" + t, t.ToUpper() + "S");
			}
			HandlerButtons(old, go, true);
		}

		/// <summary>The screen's tab buttons under "Tabs", in the order of its tabGroups.</summary>
		static void TabButtons(UITabbed ui, params string[] names)
		{
			GameObject tabs = Obj("Tabs", ui.gameObject);
			ui.tabButtons = new UIButton[names.Length];
			for (int i = 0; i < names.Length; i++)
			{
				ui.tabButtons[i] = Button(tabs, names[i], ui, "OnTabBtn");
			}
		}
	}
}
