// The parts of the settings, comics, prize list and daily reward screens, and the small components
// the boot scene holds beside them: the quality adjuster and the pause screen's endless-run badge.
using LORVINEX;
using UnityEngine;

namespace LorvinexHost
{
	public static partial class Scene
	{
		/// <summary>The codes of DataPrize's built-in prizes, in the list's order.</summary>
		static readonly string[] PrizeCodes =
		{
			"L10", "L20", "L30", "L40", "L50", "L60", "L70", "L80", "L90", "L100", "L200", "L300", "L400", "L500",
			"ipad", "ipadretina", "ipadair", "iphone6", "iphone6plus", "sg5", "sgn4", "sxz3", "htc", "lgg3", "n6", "n9",
		};

		static void MiscScreens(GameObject gameMgr)
		{
			GameObject go = screens["UISettings"];
			UISettings settings = go.GetComponent<UISettings>();
			settings.music = OnOff(Find(go, "OnMusicBtn"), "Music");
			settings.sound = OnOff(Find(go, "OnSoundBtn"), "Sound");

			go = screens["UIHQComics"];
			UIHQComics comics = go.GetComponent<UIHQComics>();
			comics.comics = Resources.Load<DataComics>("Comics");
			int count = comics.comics != null ? comics.comics.itemSet.Count : 0;
			comics.buttons = new DataComicBtn[count];
			for (int i = 0; i < count; i++)
			{
				UIButton b = Button(go, "Comic" + i, null, null);
				DataComicBtn btn = Add<DataComicBtn>(b.gameObject);
				b.onClick.Add(new EventDelegate(btn, "OnClick"));
				btn.thumbnailSprite = b.gameObject;
				Label(b.gameObject, "Title");
				btn.lockedGO = Label(b.gameObject, "Locked", "LOCKED").gameObject;
				comics.buttons[i] = btn;
			}
			comics.selectedLabel = Label(go, "Selected");

			UIPrizeList prizes = screens["UIPrizeList"].GetComponent<UIPrizeList>();
			prizes.codes = PrizeCodes;
			prizes.list = Label(prizes.gameObject, "Prizes");

			UIDailyReward daily = screens["UIDailyReward"].GetComponent<UIDailyReward>();
			daily.dayLabel = Label(daily.gameObject, "Day");
			daily.prizeLabel = Label(daily.gameObject, "Prize");

			QualityAdjuster quality = Add<QualityAdjuster>(gameMgr);
			quality.Quality0Size = new Vector2(800f, 480f);
			quality.Quality1Size = new Vector2(1280f, 720f);

			GameObject badge = Obj("EndlessBadge", screens["UIPause"], false);
			Label(badge, "Endless", "ENDLESS RUN");
			PrefsEnableGO pe = Add<PrefsEnableGO>(Obj("EndlessFlag", screens["UIPause"]));
			pe.prefName = "RunIsEndlessMode";
			pe.go = badge;
		}

		/// <summary>A UIOnOff on a button: its "On" and "Off" sprites, each with a label saying so.</summary>
		static UIOnOff OnOff(GameObject button, string what)
		{
			UIOnOff onOff = Add<UIOnOff>(button);
			UISprite on = Sprite(button, "On", "toggle_on");
			Label(on.gameObject, what, what.ToUpper() + " ON");
			UISprite off = Sprite(button, "Off", "toggle_off");
			Label(off.gameObject, what, what.ToUpper() + " OFF");
			Set(onOff, "on", on);
			Set(onOff, "off", off);
			return onOff;
		}
	}
}
