// The run: its data set (in the boot scene's WorldData) and the "Run_release" scene PreRunLoader loads,
// whose root (tagged Root, named after the scene) holds RunWorld: the runner, the vehicle, the section
// generators, the section templates and the ground under the start.
using LORVINEX;
using UnityEngine;

namespace LorvinexHost
{
	public static partial class Scene
	{
		public const string RunSceneName = "Run_release";

		/// <summary>
		/// One run data set, "Run00" (the level index is the name's last two digits): a ground set
		/// "Ground00" and a sky set "Sky00" (its one section over and over), with no gaps between
		/// sections. On the ground, from x = 20, 40 m each: two flat sections, a power-up section (the
		/// sword at 120), the pit section (the pit at 160), the enemy section (a minion from 200), a
		/// second power-up section (its sword gone: 240 is within minPowerUpSpace of 120), the coin
		/// section (coins from 272 to 288), the vehicle item's section (the item at 320), then flat
		/// sections on; end sections instead once the next would reach the target. An auto part picks
		/// among the sections whose difficulty is in its window: flat ones (0) or power-up ones (2).
		/// </summary>
		static void BuildRunData(GameObject root)
		{
			GameObject run = Obj("Run00", root);
			DataProcHolder holder = Add<DataProcHolder>(run);
			Set(holder, "locName", "Downtown Dash");
			Set(holder, "locDesc", "Run through the city to the kaiju");
			holder.icon = "run00";
			holder.playerLevel = 0;
			holder.theme = "City";
			holder.city = WorldCity.Beach;
			holder.dataSet = new[]
			{
				SectionSet(run, "Ground00", RunnerPlane.Data, Part(40, ""), Part(0, "", 2f), Part(0, "SectionPit00"), Part(0, "SectionEnemy00"),
					Part(0, "", 2f), Part(0, "SectionCoins00"), Part(0, "SectionVehicle00"), Part(1000000, "")),
				SectionSet(run, "Sky00", RunnerPlane.Sky, Part(1000000, "")),
			};
			holder.repeatFirst = true;
		}

		static GameObject SectionSet(GameObject parent, string name, RunnerPlane plane, params InfoProcPart[] parts)
		{
			GameObject go = Obj(name, parent);
			DataProcSections sections = Add<DataProcSections>(go);
			sections.plane = plane;
			sections.parts = parts;
			return go;
		}

		/// <summary>
		/// An auto part that picks sections until it is longer than length, from the difficulty window
		/// [difficulty, difficulty + 1], or (with obstacle names) the named sections in order.
		/// </summary>
		static InfoProcPart Part(int length, string obstacleNames, float difficulty = 0f)
		{
			InfoProcPart part = new InfoProcPart();
			part.length = length;
			part.auto = obstacleNames.Length == 0;
			part.random = false;
			part.obstacleNames = obstacleNames;
			part.space = new MinMaxF(0, 0);
			part.diffMinMax = new MinMaxF(difficulty, difficulty + 1f);
			return part;
		}

		/// <summary>
		/// Builds the run scene as it loads: everything under "Run_release/RunWorld", which
		/// PreRunLoader then moves under GameMgr ("GameMgr/RunWorld"). The ground runner and both
		/// generators are active (so their Start has run before the run begins); the vehicle is
		/// inactive until the sky plane.
		/// </summary>
		public static void BuildRunWorld()
		{
			GameObject root = Obj(RunSceneName, null, false);
			root.tag = "Root";
			GameObject world = Obj("RunWorld", root);
			int ground = LayerMask.NameToLayer("Ground");

			GameObject start = Obj("StartGround", world, true, 0f, -1f);
			start.layer = ground;
			Add<BoxCollider2D>(start).size = new Vector2(80f, 2f);

			GameObject templates = Obj("Sections", world, false);
			GroundSection(templates, "SectionFlat00", 1).alwaysUsed = false;
			PowerUpSection(templates);
			Floor(Section(templates, "SectionEnd00", RunnerPlane.Data, true, 0), "Ground", 0f, 40f);
			PitSection(templates);
			EnemySection(templates);
			CoinSection(templates);
			// The vehicle item floats above a running runner's head: only a jump takes it.
			GameObject vehicle = Section(templates, "SectionVehicle00", RunnerPlane.Data, false, 0);
			Floor(vehicle, "Ground", 0f, 40f);
			Pickup(vehicle, "ItemVehicle", 0f, 3f, LayerMask.NameToLayer("PowerUp"));
			SkySection(templates);

			Generator(world, "GroundGenerator", RunnerPlane.Data, 0f);
			Generator(world, "SkyGenerator", RunnerPlane.Sky, 6f);

			BuildRunner(world);
			BuildVehicle(world);

			root.SetActive(true);
		}

		/// <summary>
		/// A 40 m section: a trigger box on the section root gives its length. Frequency 0 keeps it
		/// out of the random picks (the end section, and those a part names).
		/// </summary>
		static GameObject Section(GameObject parent, string name, RunnerPlane plane, bool terminal, int frequency)
		{
			GameObject go = Obj(name, parent);
			BoxCollider2D box = Add<BoxCollider2D>(go);
			box.size = new Vector2(40f, 2f);
			box.isTrigger = true;
			DataSection ds = Add<DataSection>(go);
			ds.plane = plane;
			ds.terminalSection = terminal;
			ds.alwaysUsed = true;
			ds.frequency = frequency;
			return go;
		}

		/// <summary>A floor piece on the Ground layer, centred at x, with its top at y = 0.</summary>
		static void Floor(GameObject section, string name, float x, float width)
		{
			GameObject floor = Obj(name, section, true, x, -1f);
			floor.layer = LayerMask.NameToLayer("Ground");
			Add<BoxCollider2D>(floor).size = new Vector2(width, 2f);
		}

		/// <summary>A ground section with a floor across it and an empty tutorial text, which clears the pit's.</summary>
		static DataSection GroundSection(GameObject parent, string name, int frequency)
		{
			GameObject go = Section(parent, name, RunnerPlane.Data, false, frequency);
			Floor(go, "Ground", 0f, 40f);
			Add<SectionTutorialText>(go).text = string.Empty;
			return go.GetComponent<DataSection>();
		}

		/// <summary>
		/// "SectionPit00": a 3 m gap in the middle of the floor, a RoadPit trigger (Hazard layer) below
		/// it, a tutorial text for the HUD (which the next section's empty text clears), and past the
		/// gap a SetPrefsTrigger that marks the run tutorial done (a revive's shield then lasts 5 s).
		/// </summary>
		static void PitSection(GameObject parent)
		{
			GameObject go = Section(parent, "SectionPit00", RunnerPlane.Data, false, 0);
			Add<SectionTutorialText>(go).text = "Jump over the pit!";
			Floor(go, "GroundL", -10.75f, 18.5f);
			Floor(go, "GroundR", 10.75f, 18.5f);
			GameObject pit = Trigger(go, "RoadPit", 0f, -2f, new Vector2(2.8f, 2f));
			pit.layer = LayerMask.NameToLayer("Hazard");
			Add<RoadPit>(pit);
			SetPrefsTrigger done = Add<SetPrefsTrigger>(Trigger(go, "TutorialDone", 15f, 1f, new Vector2(1f, 4f)));
			done.prefsName = "TutorialRunDone";
			done.intValue = 1;
		}

		/// <summary>
		/// "SectionPowerUp00", picked by difficulty 2: a SpawnPrefab in the middle that places the sword
		/// pickup (tagged GenPowerUp, 10 s), which the generator removes again when it comes within
		/// minPowerUpSpace of the last one kept.
		/// </summary>
		static void PowerUpSection(GameObject parent)
		{
			DataSection ds = GroundSection(parent, "SectionPowerUp00", 1);
			ds.alwaysUsed = false;
			ds.difficultyLow = 2f;
			ds.difficultyHigh = 2f;
			Collectible sword = Pickup(parent, "Sword", 0f, 0f, LayerMask.NameToLayer("PowerUp"));
			sword.duration = 10f;
			sword.gameObject.tag = "GenPowerUp";
			Add<SpawnPrefab>(Obj("PowerUp", ds.gameObject, true, 0f, 1f)).source = sword.gameObject;
		}

		/// <summary>"SectionEnemy00": a minion (1 m, Enemy layer) that walks to the left at 2 m/s (its body's velocity, which each copy keeps).</summary>
		static void EnemySection(GameObject parent)
		{
			GameObject minion = Obj("Minion", GroundSection(parent, "SectionEnemy00", 0).gameObject, true, 0f, 0.5f);
			minion.layer = LayerMask.NameToLayer("Enemy");
			Add<BoxCollider2D>(minion);
			Add<Rigidbody2D>(minion).velocity = new Vector2(-2f, 0f);
			Add<Enemy>(minion);
		}

		/// <summary>"SectionCoins00": one GenCoin group of five coins at the runner's height, which the generator shows.</summary>
		static void CoinSection(GameObject parent)
		{
			GameObject group = Obj("Coins", GroundSection(parent, "SectionCoins00", 0).gameObject, false);
			group.tag = "GenCoin";
			for (int i = 0; i < 5; i++)
			{
				Pickup(group, "Coin", -8f + 4f * i, 1f, LayerMask.NameToLayer("Coin")).coins = 1;
			}
		}

		/// <summary>A pickup (a trigger) at x, y in the section; its Collectible is returned to be set.</summary>
		static Collectible Pickup(GameObject section, string name, float x, float y, int layer)
		{
			GameObject go = Trigger(section, name, x, y, Vector2.one);
			go.layer = layer;
			return Add<Collectible>(go);
		}

		/// <summary>
		/// "SectionSky00", on the sky generator 6 m up: three coins and the laser power-up (3 s) at the
		/// height of a vehicle skimming the ground (y = 1), and a drone enemy at y = 6 (physics
		/// material "Enemy" for the laser) whose gun fires "EnemyShot" to the left once a second.
		/// </summary>
		static void SkySection(GameObject parent)
		{
			GameObject go = Section(parent, "SectionSky00", RunnerPlane.Sky, false, 1);
			int coin = LayerMask.NameToLayer("Coin");
			for (int i = 0; i < 3; i++)
			{
				Pickup(go, "Coin", -14f + 2f * i, -5f, coin).coins = 1;
			}
			Pickup(go, "VMLaser", -6f, -5f, LayerMask.NameToLayer("PowerUp")).duration = 3f;

			GameObject drone = Obj("Drone", go, true, 10f, 0f);
			drone.layer = LayerMask.NameToLayer("Enemy");
			Add<BoxCollider2D>(drone).sharedMaterial = new PhysicsMaterial2D("Enemy");
			Add<Enemy>(drone);
			GameObject shot = Shot(drone, "EnemyShot", Team.Enemy, 10f);
			shot.GetComponent<Projectile>().direction = new Vector2(-1f, 0f);
			ProjectileGenerator gun = Add<ProjectileGenerator>(Obj("Gun", drone, true, -1f, 0f));
			gun.source = shot;
			gun.initCount = 3;
			gun.interval = 1f;
		}

		/// <summary>An inactive projectile template: a small trigger on the Projectile layer, without gravity.</summary>
		static GameObject Shot(GameObject parent, string name, Team team, float speed)
		{
			GameObject shot = Obj(name, parent, false);
			shot.layer = LayerMask.NameToLayer("Projectile");
			Projectile p = Add<Projectile>(shot);
			p.team = team;
			p.speed = speed;
			Add<Rigidbody2D>(shot).gravityScale = 0f;
			BoxCollider2D box = Add<BoxCollider2D>(shot);
			box.size = new Vector2(0.5f, 0.2f);
			box.isTrigger = true;
			return shot;
		}

		static void Generator(GameObject parent, string name, RunnerPlane plane, float y)
		{
			GenerateSectionNew gen = Add<GenerateSectionNew>(Obj(name, parent, true, 0f, y));
			gen.runnerPlane = plane;
			gen.startSpace = 20f;
			gen.lookAhead = 30f;
		}

		/// <summary>
		/// "Runner_Ground": 1 x 2 m body on the Player layer standing on y = 0, with the children
		/// RunnerGround looks up, a child per power-up, and the main camera, which follows it.
		/// </summary>
		static void BuildRunner(GameObject parent)
		{
			GameObject go = Obj("Runner_Ground", parent, true, 0f, 1f);
			go.layer = LayerMask.NameToLayer("Player");
			Add<Rigidbody2D>(go);
			Add<BoxCollider2D>(go).size = new Vector2(1f, 2f);
			Add<AudioSource>(go);

			Obj("Center", go);
			Obj("GroundCheck", go, true, 0f, -1f);
			Trigger(go, "JumpTrigger", 0f, -1f, new Vector2(1f, 0.5f));
			Add<RunnerKillEnemyTrigger>(Trigger(go, "AttackTrigger", 1f, 0f, new Vector2(2f, 2f)));
			Add<SpriteRenderer>(Obj("PlayerShadow", go, true, 0f, -1f));
			Add<SpriteRenderer>(Obj("RunDust", go, false, -0.5f, -1f));
			Obj("Trail", go, false);
			Obj("TeleportFX", go, false);
			GameObject sprite = Obj("PlayerSprite", go);
			Add<SpriteRenderer>(sprite);
			Animator anim = Add<Animator>(sprite);
			Add<AnimationChain>(sprite);
			foreach (string p in new[] { "Sword", "Shield", "Magnet" })
			{
				Add<PowerUpController>(Obj(p, go, false));
			}
			MainCamera(go);

			RunnerGround rg = Add<RunnerGround>(go);
			rg.runnerAnimator = anim;
			Set(rg, "goPlayerSprite", sprite);
			Set(rg, "goTeleportFX", Find(go, "TeleportFX"));
		}

		/// <summary>
		/// "Runner_Sky": the vehicle, 2 x 1 m on the Player layer (physics material "Player" for enemy
		/// shots), with its sprite, the Explosion template, the laser (a projectile generator firing
		/// "LaserShot") and shield power-ups, and its own main camera. It falls (gravity x 4) unless
		/// jump holds it up, and dashes.
		/// </summary>
		static void BuildVehicle(GameObject parent)
		{
			GameObject go = Obj("Runner_Sky", parent, false, 0f, 6f);
			go.layer = LayerMask.NameToLayer("Player");
			Add<Rigidbody2D>(go).gravityScale = 4f;
			BoxCollider2D box = Add<BoxCollider2D>(go);
			box.size = new Vector2(2f, 1f);
			box.sharedMaterial = new PhysicsMaterial2D("Player");
			Add<AudioSource>(go);

			GameObject sprite = Obj("PlayerSprite", go);
			Add<SpriteRenderer>(sprite);
			Add<Animator>(sprite);
			Obj("TeleportFX", go, false);
			Add<SpriteRenderer>(Obj("Explosion", go, false));

			GameObject shot = Shot(go, "LaserShot", Team.Player, 30f);

			GameObject laser = Obj("VMLaser", go, false, 1f, 0f);
			Add<PowerUpController>(laser);
			ProjectileGenerator gen = Add<ProjectileGenerator>(laser);
			gen.source = shot;
			gen.initCount = 10;
			gen.interval = 0.25f;
			Add<PowerUpController>(Obj("VMShield", go, false));
			MainCamera(go);

			RunnerSky rs = Add<RunnerSky>(go);
			rs.dashEnabled = true;
			Set(rs, "goPlayerSprite", sprite);
			Set(rs, "goTeleportFX", Find(go, "TeleportFX"));
		}

		static GameObject Trigger(GameObject parent, string name, float x, float y, Vector2 size)
		{
			GameObject go = Obj(name, parent, true, x, y);
			BoxCollider2D box = Add<BoxCollider2D>(go);
			box.size = size;
			box.isTrigger = true;
			return go;
		}

		/// <summary>The run's camera, tagged MainCamera, a child of a runner so it follows it.</summary>
		static void MainCamera(GameObject runner)
		{
			GameObject go = Obj("Main Camera", runner, true, 5f, 1f);
			go.tag = "MainCamera";
			Camera cam = Add<Camera>(go);
			cam.orthographic = true;
			cam.orthographicSize = 5f;
		}
	}
}
