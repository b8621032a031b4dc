// The robot fights: the fights the world map lists and the attack library (in the boot scene's
// WorldData), and the robot world with the two fighters ("GameMgr/RobotWorld", inactive until a fight).
using LORVINEX;
using UnityEngine;

namespace LorvinexHost
{
	public static partial class Scene
	{
		/// <summary>The player's attacks, by attack name (the level is the name's last digit).</summary>
		static readonly string[] PlayerAttacks = { "_AttackSPunch1", "_AttackRocket1", "_AttackHeal1", "_AttackShield1", "_AttackBazooka1" };

		/// <summary>
		/// Three fights, "Fight00".."Fight02" (the robot level is the name's last two digits), one per
		/// city, unlocked by CurrentFightLevel 0, 1, 2 at player levels 1, 2, 3, all on run data 0.
		/// Each carries its DataKaiju and, as children, its DataKaijuAttack entries.
		/// </summary>
		static void BuildFights(GameObject root)
		{
			Fight(root, 0, "Crabzilla", WorldCity.Beach, 60, "_AttackSPunch1", "_AttackSword1");
			Fight(root, 1, "Sandworm", WorldCity.DustyDunes, 90, "_AttackRocket1", "_AttackCounter1");
			Fight(root, 2, "Frostbite", WorldCity.FrostValley, 120, "_AttackGrenade1", "_AttackShield1");
		}

		static void Fight(GameObject root, int level, string kaiju, WorldCity city, int hp, string attack1, string attack2)
		{
			GameObject go = Obj("Fight" + level.ToString("00"), root);
			InfoKaiju info = new InfoKaiju();
			info.nameLocalized = kaiju;
			info.descLocalized = kaiju + " attacks the city";
			info.aiType = "Basic";
			info.baseHP = hp;
			info.bgMusic = new AudioClip { name = kaiju.ToLower() + "_theme" };

			DataRobotFight fight = Add<DataRobotFight>(go);
			fight.kaijuName = kaiju;
			fight.info = info;
			fight.spriteChibi = kaiju.ToLower() + "_chibi";
			fight.spriteBig = kaiju.ToLower() + "_big";
			fight.textWin = kaiju + " is defeated";
			fight.textLose = kaiju + " wrecked the city";
			fight.theme = "City";
			fight.kaijuTitleCard = kaiju;
			fight.playerLevel = level + 1;
			fight.fightLevel = level;
			fight.city = city;
			fight.dataRunIndex = 0;
			fight.rewardCardName = attack2;
			fight.fixedPlayerAttacksName = PlayerAttacks;
			fight.baseRunDistanceTarget = 500 + 250 * level;
			fight.bonusDistanceModifier = -200;

			Add<DataKaiju>(go).info = info;
			KaijuAttack(go, "KaijuAttack0", attack1, 1f);
			KaijuAttack(go, "KaijuAttack1", attack2, 0.5f);
		}

		static void KaijuAttack(GameObject fight, string name, string attack, float damageMult)
		{
			InfoKaijuAttack info = new InfoKaijuAttack();
			info.attackName = attack;
			info.mult = new InfoRobotMultiplier();
			info.mult.multDamage = damageMult;
			Add<DataKaijuAttack>(Obj(name, fight)).info = info;
		}

		/// <summary>The attack library DataRobotMode reads from its children: one attack of each behaviour.</summary>
		static void BuildRobotAttacks(GameObject root)
		{
			Add<DataRobotMode>(root);
			Attack(root, "_AttackSPunch1", RobotAttackType.Punch, RobotAttackColor.Red, 2f, 10, 0, 0.3f).dashForward = true;
			Attack(root, "_AttackRocket1", RobotAttackType.Rocket, RobotAttackColor.Yellow, 4f, 18, 0, 0.5f);
			Attack(root, "_AttackSword1", RobotAttackType.Sword, RobotAttackColor.Red, 3f, 14, 0, 0.4f).dashForward = true;
			Attack(root, "_AttackHeal1", RobotAttackType.Heal, RobotAttackColor.Green, 6f, 0, 15, 0f).targetSelf = true;
			Attack(root, "_AttackShield1", RobotAttackType.Shield, RobotAttackColor.Blue, 5f, 0, 0, 0.5f).targetSelf = true;
			Attack(root, "_AttackCounter1", RobotAttackType.Counter, RobotAttackColor.Pink, 5f, 8, 0, 0f).interrupt = true;
			Attack(root, "_AttackGrenade1", RobotAttackType.Grenade, RobotAttackColor.Yellow, 4f, 16, 0, 0.5f);

			InfoRobotAttack bazooka = Attack(root, "_AttackBazooka1", RobotAttackType.Bazooka, RobotAttackColor.Yellow, 8f, 20, 0, 0.5f);
			bazooka.infoDamageRange.Add(Range(10, 0f, 0.5f));
			bazooka.infoDamageRange.Add(Range(20, 0.5f, 0.9f));
			bazooka.infoDamageRange.Add(Range(30, 0.9f, 1f));
		}

		static InfoRobotAttack Attack(GameObject root, string name, RobotAttackType type, RobotAttackColor color, float cooldown, int damage, int heal, float tell)
		{
			InfoRobotAttack info = new InfoRobotAttack();
			info.name = name;
			info.nameLocalized = name.TrimStart('_');
			info.code = name;
			info.icon = name.TrimStart('_').ToLower();
			info.animName = type.ToString();
			info.behaviour = type;
			info.color = color;
			info.count = 1;
			info.baseCooldown = cooldown;
			info.baseDamage = damage;
			info.baseHeal = heal;
			info.tellDelay = tell;
			info.attackSteps = new AttackStep[0];
			Add<DataRobotAttack>(Obj(name, root)).info = info;
			return info;
		}

		static InfoDamageRange Range(int damage, float min, float max)
		{
			InfoDamageRange r = new InfoDamageRange();
			r.damage = damage;
			r.min = min;
			r.max = max;
			return r;
		}

		/// <summary>
		/// The fight's screens, whose labels GSRobot writes: UIRobotHUD (both fighters' hit points,
		/// the kaiju's attack, one line per player attack) and UIChargeAttack (the bazooka's meter).
		/// </summary>
		static void RobotScreen(GameObject go)
		{
			if (go.name == "UIChargeAttack")
			{
				Label(go, "Charge");
				return;
			}
			foreach (string name in new[] { "PlayerHP", "KaijuHP", "KaijuAttack" })
			{
				Label(go, name);
			}
			for (int i = 1; i <= PlayerAttacks.Length; i++)
			{
				Label(go, "Attack" + i);
			}
		}

		/// <summary>
		/// "GameMgr/RobotWorld" (inactive until a fight): "PlayerRobot" on the left and "Kaiju" on
		/// the right, each with an Animator, a sprite, a sound source and its AttackContact and
		/// DefendContact points.
		/// </summary>
		static void BuildRobotWorld(GameObject gameMgr)
		{
			GameObject world = Obj("RobotWorld", gameMgr, false);
			Fighter(world, "PlayerRobot", -4f, 1f);
			Fighter(world, "Kaiju", 4f, -1f);
		}

		static void Fighter(GameObject world, string name, float x, float facing)
		{
			GameObject go = Obj(name, world, true, x, 0f);
			Add<SpriteRenderer>(go);
			Add<Animator>(go);
			Add<AudioSource>(go);
			Obj("AttackContact", go, true, 1.5f * facing, 0f);
			Obj("DefendContact", go, true, 0.5f * facing, 0f);
		}
	}
}
