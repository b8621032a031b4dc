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
		/// "Ground00" and a sky set "Sky00", each one endless auto part that picks the plane's flat
		/// section with no gap.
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
			holder.dataSet = new[] { SectionSet(run, "Ground00", RunnerPlane.Data), SectionSet(run, "Sky00", RunnerPlane.Sky) };
			holder.repeatFirst = true;
		}

		static GameObject SectionSet(GameObject parent, string name, RunnerPlane plane)
		{
			GameObject go = Obj(name, parent);
			DataProcSections sections = Add<DataProcSections>(go);
			sections.plane = plane;
			InfoProcPart part = new InfoProcPart();
			part.length = 1000000;
			part.auto = true;
			part.obstacleNames = string.Empty;
			part.space = new MinMaxF(0, 0);
			part.diffMinMax = new MinMaxF(0, 1);
			sections.parts = new[] { part };
			return go;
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
			FlatSection(templates, "SectionFlat00", RunnerPlane.Data, false);
			FlatSection(templates, "SectionEnd00", RunnerPlane.Data, true);
			FlatSection(templates, "SectionSky00", RunnerPlane.Sky, false);

			Generator(world, "GroundGenerator", RunnerPlane.Data, 0f);
			Generator(world, "SkyGenerator", RunnerPlane.Sky, 6f);

			BuildRunner(world);
			BuildVehicle(world);

			root.SetActive(true);
		}

		/// <summary>
		/// A 40 m section: a trigger box on the section root gives its length; ground sections have a
		/// "Ground" child on the Ground layer with its top at y = 0.
		/// </summary>
		static void FlatSection(GameObject parent, string name, RunnerPlane plane, bool terminal)
		{
			GameObject go = Obj(name, parent);
			BoxCollider2D box = Add<BoxCollider2D>(go);
			box.size = new Vector2(40f, 2f);
			box.isTrigger = true;
			DataSection ds = Add<DataSection>(go);
			ds.plane = plane;
			ds.terminalSection = terminal;
			ds.alwaysUsed = true;
			ds.frequency = terminal ? 0 : 1;
			if (plane == RunnerPlane.Data)
			{
				GameObject floor = Obj("Ground", go, true, 0f, -1f);
				floor.layer = LayerMask.NameToLayer("Ground");
				Add<BoxCollider2D>(floor).size = new Vector2(40f, 2f);
			}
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
		/// "LaserShot") and shield power-ups, and its own main camera.
		/// </summary>
		static void BuildVehicle(GameObject parent)
		{
			GameObject go = Obj("Runner_Sky", parent, false, 0f, 6f);
			go.layer = LayerMask.NameToLayer("Player");
			Rigidbody2D body = Add<Rigidbody2D>(go);
			body.gravityScale = 0f;
			BoxCollider2D box = Add<BoxCollider2D>(go);
			box.size = new Vector2(2f, 1f);
			box.sharedMaterial = new PhysicsMaterial2D("Player");
			Add<AudioSource>(go);

			GameObject sprite = Obj("PlayerSprite", go);
			Add<SpriteRenderer>(sprite);
			Add<Animator>(sprite);
			Obj("TeleportFX", go, false);
			Add<SpriteRenderer>(Obj("Explosion", go, false));

			GameObject shot = Obj("LaserShot", go, false);
			shot.layer = LayerMask.NameToLayer("Projectile");
			Projectile p = Add<Projectile>(shot);
			p.team = Team.Player;
			p.speed = 30f;
			Add<Rigidbody2D>(shot).gravityScale = 0f;
			BoxCollider2D shotBox = Add<BoxCollider2D>(shot);
			shotBox.size = new Vector2(0.5f, 0.2f);
			shotBox.isTrigger = true;

			GameObject laser = Obj("VMLaser", go, false, 1f, 0f);
			Add<PowerUpController>(laser);
			ProjectileGenerator gen = Add<ProjectileGenerator>(laser);
			gen.source = shot;
			gen.initCount = 10;
			gen.interval = 0.25f;
			Add<PowerUpController>(Obj("VMShield", go, false));
			MainCamera(go);

			RunnerSky rs = Add<RunnerSky>(go);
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
