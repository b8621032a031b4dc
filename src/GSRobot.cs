using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The robot fight game state ("robot"). The fights are kept in fights, filled by the loading
	/// state; GSPreRobot picks the one to play (SetFight).
	/// The fight: the player's robot and the kaiju of the robot world ("GameMgr/RobotWorld"), each
	/// with one RobotAttack slot per attack. The number keys 1..n fire the player's slots when
	/// ready; the kaiju fires its slots in turn, one at a time, each when ready. The attacks'
	/// behaviours hand their hits to OnFighterHit. Escape pauses. Keeps the fight's screens
	/// (UIRobotHUD, UIChargeAttack) and answers the revive, summary and pause screens.
	/// </summary>
	public class GSRobot : GameState
	{
		public static DataRobotFight[] fights;

		class Fighter
		{
			public GameObject go;
			public int hp;
			public int maxHP;
			public List<RobotAttack> attacks = new List<RobotAttack>();
		}

		private DataRobotFight fight;
		private DataRobotMode mode;
		private Fighter player = new Fighter();
		private Fighter kaiju = new Fighter();
		private int kaijuTurn;
		private bool fighting;
		private bool dead;
		private bool paused;
		private bool charging;
		private float chargeTime;
		private float celebrateLeft = -1f;

		/// <summary>Never null: empty until the fights are loaded.</summary>
		public static DataRobotFight[] GetFights()
		{
			return fights ?? new DataRobotFight[0];
		}

		public void SetFight(DataRobotFight f)
		{
			fight = f;
		}

		public override void Enter()
		{
			base.Enter();
			goBase = Util.Find(GameMgr.Instance.gameObject, "RobotWorld");
			goBase.SetActive(true);
			player.go = Util.Find(goBase, "PlayerRobot");
			kaiju.go = Util.Find(goBase, "Kaiju");
			SetListeners(true);
			GetUIMgr().ShowUI("UIRobotHUD");
			GameMgr.Instance.GetAudioMgr().SetBGMusic(fight.info.bgMusic);
			StartFight();
		}

		public override void Exit()
		{
			StopAttacks();
			fighting = false;
			charging = false;
			celebrateLeft = -1f;
			Time.timeScale = 1f;
			SetListeners(false);
			GetUIMgr().HideUI("UIRobotHUD");
			GetUIMgr().HideUI("UIChargeAttack");
			goBase.SetActive(false);
			base.Exit();
		}

		void SetListeners(bool add)
		{
			NotifyType[] types =
			{
				NotifyType.PauseGame, NotifyType.UnpauseGame, NotifyType.ChargeAttack, NotifyType.PlayerRevive,
				NotifyType.UIReviveExpired, NotifyType.UIPauseRetry, NotifyType.UIPauseQuit, NotifyType.UISummaryContinue,
			};
			NotifyCallback[] handlers =
			{
				OnPauseGame, OnUnpauseGame, OnChargeAttack, OnPlayerRevive,
				OnReviveExpired, OnRetry, OnQuit, OnQuit,
			};
			SetListeners(add, types, handlers);
		}

		/// <summary>
		/// Full hit points (the robot's from DataConstants, the kaiju's from the fight), fresh
		/// slots set up (so on cooldown), the revive count back to 1.
		/// </summary>
		void StartFight()
		{
			StopAttacks();
			mode = GameObject.Find("WorldData/RobotAttacks").GetComponent<DataRobotMode>();

			player.maxHP = GameMgr.Instance.GetDataConstants().robotBaseHP;
			player.attacks.Clear();
			foreach (string name in fight.fixedPlayerAttacksName)
			{
				AddAttack(player, kaiju, true, mode.GetAttack(name), null, null);
			}

			kaiju.maxHP = fight.info.baseHP;
			kaiju.attacks.Clear();
			foreach (DataKaijuAttack dka in fight.GetComponentsInChildren<DataKaijuAttack>(true))
			{
				AddAttack(kaiju, player, false, mode.GetAttack(dka.info.attackName), dka.info.mult, dka.info.clipAttackOverride);
			}

			player.hp = player.maxHP;
			kaiju.hp = kaiju.maxHP;
			kaijuTurn = 0;
			fighting = true;
			dead = false;
			paused = false;
			charging = false;
			celebrateLeft = -1f;
			Time.timeScale = 1f;
			GameMgr.GetUDM().SetInt("ReviveCountThisRun", 1);
			UpdateHUD();
		}

		void AddAttack(Fighter f, Fighter target, bool isPlayer, InfoRobotAttack info, InfoRobotMultiplier mult, InfoClip clip)
		{
			if (info == null)
			{
				Util.LogWarning("GSRobot: no such attack in DataRobotMode");
				return;
			}
			RobotAttack ra = new RobotAttack(info, mult);
			ra.Setup(isPlayer, f.go, target.go, clip);
			f.attacks.Add(ra);
		}

		public override void Update()
		{
			base.Update();
			if (charging)
			{
				UpdateCharge();
				return;
			}
			if (celebrateLeft >= 0f)
			{
				celebrateLeft -= Time.deltaTime;
				if (celebrateLeft < 0f)
				{
					ShowSummary(true);
				}
				return;
			}
			if (!fighting || paused)
			{
				return;
			}
			// Escape also closes the pause (UIPause), which runs first: not while it is still up.
			if (Input.GetKeyDown(KeyCode.Escape) && !GetUIMgr().GetUI("UIPause").gameObject.activeSelf)
			{
				GetUIMgr().ShowUI("UIPause");
				GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.PauseGame, this);
				return;
			}

			foreach (RobotAttack ra in player.attacks)
			{
				ra.Update(Time.deltaTime);
			}
			foreach (RobotAttack ra in kaiju.attacks)
			{
				ra.Update(Time.deltaTime);
			}

			for (int i = 0; i < player.attacks.Count; i++)
			{
				if (Input.GetKeyDown(KeyCode.Alpha1 + i) && player.attacks[i].IsReady())
				{
					Fire(player.attacks[i]);
				}
			}

			if (kaiju.attacks.Count > 0 && !kaiju.attacks.Exists(a => a.IsActive()) && kaiju.attacks[kaijuTurn].IsReady())
			{
				Fire(kaiju.attacks[kaijuTurn]);
				kaijuTurn = (kaijuTurn + 1) % kaiju.attacks.Count;
			}
			UpdateHUD();
		}

		void Fire(RobotAttack ra)
		{
			ra.PreAttack();
			ra.DoAttack();
		}

		/// <summary>
		/// A finished hit: damage to the other fighter (none while a shield is on it), heal to the
		/// hitter; an interrupting attack stops the other side's attacks. A kaiju at 0 loses the
		/// fight; a robot at 0 is offered the revive.
		/// </summary>
		public void OnFighterHit(bool byPlayer, int damage, int heal, bool interrupt)
		{
			if (!fighting)
			{
				return;
			}
			Fighter hitter = byPlayer ? player : kaiju;
			Fighter target = byPlayer ? kaiju : player;
			if (target.go.GetComponent<RobotAttackShield>() != null)
			{
				damage = 0;
			}
			if (interrupt)
			{
				foreach (RobotAttack ra in target.attacks)
				{
					ra.Interrupt();
				}
			}
			target.hp = System.Math.Max(0, target.hp - damage);
			hitter.hp = System.Math.Min(hitter.maxHP, hitter.hp + heal);

			if (kaiju.hp == 0)
			{
				Win();
			}
			else if (player.hp == 0)
			{
				fighting = false;
				dead = true;
				StopAttacks();
				GetUIMgr().ShowUI("UIRevive");
			}
			UpdateHUD();
		}

		/// <summary>
		/// Saves the win (the kaiju's win count, the reward attack owned, the robot tutorial done,
		/// the next fight level open, the play and win counts); the summary follows after the
		/// celebration delay.
		/// </summary>
		void Win()
		{
			fighting = false;
			StopAttacks();
			celebrateLeft = GameMgr.Instance.GetDataConstants().robotCelebrateDelay;

			DataKaiju dk = fight.GetComponent<DataKaiju>();
			if (dk != null)
			{
				dk.incrementWin();
			}
			InfoRobotAttack reward = mode.GetAttack(fight.rewardCardName);
			if (reward != null)
			{
				reward.SetOwnedByPlayer(true);
			}
			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetInt("TutorialRobotDone", 1);
			udm.SetInt("CurrentFightLevel", System.Math.Max(udm.GetInt("CurrentFightLevel", 0), fight.fightLevel + 1));
			udm.AddInt("PlayCountRobot", 1, false);
			udm.AddInt("RobotPlayerWin", 1, false);
		}

		void ShowSummary(bool win)
		{
			Hashtable data = new Hashtable();
			data.Add("iswin", win);
			data.Add("isendlessmode", false);
			data.Add("gamestate", "robot");
			data.Add("kaijuname", fight.info.nameLocalized);
			GetUIMgr().ShowUI("UIStageSummary", data);
		}

		void StopAttacks()
		{
			foreach (RobotAttack ra in player.attacks)
			{
				ra.Interrupt();
			}
			foreach (RobotAttack ra in kaiju.attacks)
			{
				ra.Interrupt();
			}
		}

		void UpdateHUD()
		{
			UIBase hud = GetUIMgr().GetUI("UIRobotHUD");
			if (hud == null)
			{
				return;
			}
			GameObject go = hud.gameObject;
			Util.SetUILabel(go, "PlayerHP", GameMgr.Instance.GetDataConstants().nameRobot + " " + player.hp + "/" + player.maxHP);
			Util.SetUILabel(go, "KaijuHP", Util.GetLoc(fight.info.nameLocalized) + " " + kaiju.hp + "/" + kaiju.maxHP);
			RobotAttack active = kaiju.attacks.Find(a => a.IsActive());
			Util.SetUILabel(go, "KaijuAttack", active != null ? "kaiju attacks: " + active.name : "-");
			for (int i = 0; i < player.attacks.Count; i++)
			{
				RobotAttack ra = player.attacks[i];
				Util.SetUILabel(go, "Attack" + (i + 1), (i + 1) + " " + ra.name + (ra.IsActive() ? " active" : ra.IsReady() ? " ready" : " cooldown"));
			}
		}

		/// <summary>
		/// The charge screen's meter runs 0 → 1 → 0 each 2 s of real time; the player's tap stops
		/// it and answers ChargeAttackDone with the meter as the multiplier.
		/// </summary>
		void UpdateCharge()
		{
			chargeTime += Time.unscaledDeltaTime;
			float t = chargeTime % 2f;
			float charge = t > 1f ? 2f - t : t;
			UIBase screen = GetUIMgr().GetUI("UIChargeAttack");
			if (screen != null)
			{
				Util.SetUILabel(screen.gameObject, "Charge", "CHARGE " + (int)(charge * 100f) + "% - tap to fire");
			}
			if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began)
			{
				charging = false;
				GetUIMgr().HideUI("UIChargeAttack");
				Hashtable data = new Hashtable();
				data.Add("multiplier", charge);
				GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.ChargeAttackDone, this, data);
			}
		}

		void OnChargeAttack(Notify n)
		{
			charging = true;
			chargeTime = 0f;
			GetUIMgr().ShowUI("UIChargeAttack");
		}

		void OnPauseGame(Notify n)
		{
			paused = true;
			Time.timeScale = 0f;
		}

		void OnUnpauseGame(Notify n)
		{
			paused = false;
			Time.timeScale = 1f;
		}

		/// <summary>PlayerRevive {"state": "robot"}: the robot back at full hit points, fighting on.</summary>
		void OnPlayerRevive(Notify n)
		{
			if (!dead || !"robot".Equals(n.data["state"]))
			{
				return;
			}
			dead = false;
			fighting = true;
			player.hp = player.maxHP;
			UpdateHUD();
		}

		void OnReviveExpired(Notify n)
		{
			if (!dead)
			{
				return;
			}
			dead = false;
			GetUIMgr().HideUI("UIRevive");
			GameMgr.GetUDM().AddInt("PlayCountRobot", 1, false);
			ShowSummary(false);
		}

		/// <summary>Retry from the pause or the losing summary: the fight starts over.</summary>
		void OnRetry(Notify n)
		{
			StartFight();
		}

		/// <summary>The pause's world map button and the summary's map button.</summary>
		void OnQuit(Notify n)
		{
			GetGameStateMgr().SetState("worldmap");
		}
	}
}
