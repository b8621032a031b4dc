/*
 * Drives the vehicle (sky) section of a run through the scene the host builds. Each test boots on
 * saved fields, starts a kaiju or endless run, records every notification type, then collects the
 * vehicle item and steps frames until the sky runner takes over from the ground runner. Start must
 * come first, since ToSky, Place and Count rely on the booted GameMgr and on the listeners Start
 * adds.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The vehicle (sky) section of a run, through the scene the host builds and its commands.</summary>
	public class SkyTests : TestScene
	{
		/// <summary>
		/// Passing true includes inactive children, so the sky runner is found while it is still
		/// switched off, and indexing [0] throws if there is none; both lookups run again on every
		/// access, so they follow the runners as they switch.
		/// </summary>
		static RunnerSky Sky => GameMgr.Instance.GetComponentsInChildren<RunnerSky>(true)[0];
		static RunnerGround Ground => GameMgr.Instance.GetComponentsInChildren<RunnerGround>(true)[0];
		static int Coins(string key) => Udm.GetInt(key, 0);

		/// <summary>Boots on saved data, starts the first kaiju's run (or an endless run) from the map, taps, and records every notification.</summary>
		void Start(bool endless, string saved = "")
		{
			// Boot wraps this in braces after TutorialMapDone, so each fragment begins with a
			// comma; the first fight level is what the world-map tests show brings up the run
			// button.
			Boot(",\"TutorialEndlessDone\":1,\"TutorialPermaShield\":1,\"CurrentFightLevel\":1" + saved);
			if (endless)
			{
				Run("click UI Root/UIWorldMap/RunButton(Clone)/Unlocked");
			}
			else
			{
				Run("click UI Root/UIWorldMap/KaijuButton(Clone)/Unlocked");
				Shown("UIKaijuSelect");
				Run("click UI Root/UIKaijuSelect/OnFightBtn");
			}
			Shown("UITapToStart");
			Run("tap");
			// Listening starts only after the tap, so every Count in these tests covers the run
			// alone and not the boot or the menus.
			Listen((NotifyType[])Enum.GetValues(typeof(NotifyType)));
		}

		/// <summary>Collects the vehicle item (as its pickup posts it) and waits for the vehicle to start.</summary>
		void ToSky()
		{
			int changed = Count(NotifyType.RunPlayerChanged);
			Hashtable data = new Hashtable();
			data.Add("name", "ItemVehicle");
			// Posts the RunCollectItem a pickup posts, with the test as sender, so the vehicle
			// starts without steering the runner to the item.
			GameMgr.Instance.GetNotifyMgr().PostNotify(NotifyType.RunCollectItem, this, data);
			Until(() => Count(NotifyType.RunPlayerChanged) > changed, 60);
		}

		static GameObject Place<T>(string name, float ahead, float size) where T : Component
		{
			GameObject go = new GameObject(name);
			go.layer = LayerMask.NameToLayer("Enemy");
			BoxCollider2D box = go.AddComponent<BoxCollider2D>();
			box.size = new Vector2(size, size);
			box.sharedMaterial = new PhysicsMaterial2D("Enemy");
			// The box sits ahead on x at the sky runner's height; T is added last, and Unity runs
			// Awake inside AddComponent, so the component already finds the layer, collider and
			// position.
			go.transform.position = Sky.transform.position + new Vector3(ahead, 0f, 0f);
			go.AddComponent<T>();
			return go;
		}

		[Fact]
		public void TheKaijuRunsVehicleItemLeadsThroughAWonVehicleSummaryToTheRobotFight()
		{
			Start(false);
			// The vehicle item floats above the runner's head at x = 320: a jump just before takes it.
			Until(() => Ground.transform.position.x > 317f, 1200);
			Run("key Space");
			Until(() => Sky.gameObject.activeSelf, 30);
			Assert.False(Ground.gameObject.activeSelf);
			Run("frames 30");
			Assert.Contains("VehicleTimer=0.9", Show());
			Shown("UIVehicleSummary", 400);
			Assert.Contains("show UIVehicleSummary: WinLabel=\"YOU WIN\"", Show());
			// Five coins on the ground, fifteen in the sky.
			Assert.Equal(20, Coins("CurrentCoins"));
			Run("frames 30");
			Assert.Equal(1, Count(NotifyType.VehicleEndReached));

			Run("click UI Root/UIVehicleSummary/OnContinue");
			Shown("UIRobotHUD");
			Assert.Equal("robot", State());
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheVehicleTakesOverWithItsTimerAndClimbsFallsAtTheLimitAndDashes()
		{
			Start(true);
			Run("frames 30");
			float x = Ground.transform.position.x;
			ToSky();
			Assert.InRange(Sky.transform.position.x, x, x + 1f);
			Assert.Same(Sky.gameObject, GameMgr.Instance.GetPlayerGO());
			Run("frames 10");
			// Boot treats 30 frames as a second, so 10 frames are about 0.33 s: 10 - 0.33 = 9.67
			// seconds left, inside 9.6 to 9.7.
			Assert.Equal(10f, Udm.GetFloat("RunVehicleMaxDuration", 0f));
			Assert.InRange(Udm.GetFloat("RunVehicleCurrDuration", 0f), 9.6f, 9.7f);

			x = Sky.transform.position.x;
			Input.SetKey(KeyCode.X, true);
			Run("frames 2");
			// Two frames after X the dash speed of 50 is in place; the wait then sees it drop back
			// to 20, by which time the dash has covered 30 to 33 units.
			Assert.Equal(50f, Sky.rigidbody2D.velocity.x);
			Until(() => Sky.rigidbody2D.velocity.x == 20f, 30);
			Input.SetKey(KeyCode.X, false);
			Assert.InRange(Sky.transform.position.x - x, 30f, 33f);

			float y = Sky.transform.position.y;
			Input.SetKey(KeyCode.Space, true);
			Run("frames 8");
			Input.SetKey(KeyCode.Space, false);
			Assert.True(Sky.transform.position.y > y + 3f);
			// Each physics step caps the fall at -10, then adds one step of gravity (x 4).
			for (int i = 0; i < 30; i++)
			{
				Run("frames 1");
				// Checked on every one of 30 frames, so the fall never passes the capped value,
				// with 0.001 of slack for float error.
				Assert.True(Sky.rigidbody2D.velocity.y >= -10.785f - 0.001f);
			}
			Assert.Equal(-10.785f, Sky.rigidbody2D.velocity.y, 2);
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void TheLaserHitsAnEnemyWhoseTouchOrShotKillsTheVehicleAndATweenFliesToItsTarget()
		{
			Start(true);
			ToSky();
			Until(() => GameObject.Find("VMLaser_proj_parent") != null, 90);
			Assert.Contains("PowerUp=\"VMLASER\"", Show());
			Transform pool = GameObject.Find("VMLaser_proj_parent").transform;
			Assert.Equal(10, pool.Cast<Transform>().Count());
			GameObject drone = Place<Enemy>("Drone", 12f, 1f);
			Until(() => Count(NotifyType.VehicleLaserHitEnemy) > 0, 30);
			// The hit notification carries the drone itself under "gameobject", and the event log
			// in the test's data folder records its death by laser.
			Assert.Same(drone, posted.First(n => n.type == NotifyType.VehicleLaserHitEnemy).data["gameobject"]);
			Assert.Contains("enemy.Drone.death.Laser", File.ReadAllText(Path.Combine(dataDir, "swrve_events.log")));
			Run("frames 1");
			Assert.Null(GameObject.Find("Drone"));
			Place<Enemy>("Drone", 0.5f, 1f);
			Until(() => Sky.IsDying(), 30);
			Assert.Equal(1, Count(NotifyType.VehicleEnemyKillPlayer));

			// The endless run goes back to the ground; a second vehicle is shot down.
			Until(() => Ground.gameObject.activeSelf, 60);
			ToSky();
			// A small trigger with no gravity, moving in -x on the enemy team, flies back into the
			// vehicle from 6 units ahead.
			GameObject shot = Place<Projectile>("Shot", 6f, 0.3f);
			shot.AddComponent<Rigidbody2D>().gravityScale = 0f;
			shot.GetComponent<BoxCollider2D>().isTrigger = true;
			shot.GetComponent<Projectile>().direction = new Vector2(-1f, 0f);
			shot.GetComponent<Projectile>().team = Team.Enemy;
			Until(() => Sky.IsDying(), 30);
			// Counts run from Start, so exactly one laser hit on the player shows the first crash,
			// by touch, was not counted as a shot.
			Assert.Equal(1, Count(NotifyType.VehicleLaserHitPlayer));

			GameObject rocket = new GameObject("Rocket");
			Vector3 target = new Vector3(3f, 4f, 0f);
			rocket.AddComponent<ProjectileTween>().target = target;
			Until(() => Count(NotifyType.ProjectileTweenDone) == 1, 40);
			Assert.Equal(target, (Vector3)posted.Last(n => n.type == NotifyType.ProjectileTweenDone).data["position"]);
			Run("frames 4");
			Assert.Null(GameObject.Find("Rocket"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void ACrashLosesAndRetryOrQuitTakeBackTheVehiclesCoins()
		{
			Start(false, ",\"TotalCoins\":100");
			ToSky();
			Until(() => Coins("CurrentCoins") == 3, 90);
			// Coins reach the total as they are picked up: 100 saved plus 3 makes 103.
			Assert.Equal(103, Coins("TotalCoins"));
			Place<Enemy>("Drone", 3f, 1f);
			Shown("UIVehicleSummary");
			Assert.Contains("show UIVehicleSummary: LoseLabel=\"YOU LOSE\"", Show());
			Assert.Equal(1, Count(NotifyType.RunPlayerDying));
			Assert.Equal(1, Count(NotifyType.VehiclePlayerDead));

			Run("click UI Root/UIVehicleSummary/OnRetry");
			Shown("UITapToStart");
			// Retry takes the vehicle's 3 coins back off the total and resets the run to x 0; the
			// int cast accepts any position whose whole part is 0.
			Assert.Equal(100, Coins("TotalCoins"));
			Assert.Equal(0, Coins("CurrentCoins"));
			Assert.False(Sky.gameObject.activeSelf);
			Assert.Equal(0, (int)Ground.transform.position.x);
			Assert.DoesNotContain("VehicleTimer", Show());

			Run("tap");
			ToSky();
			Until(() => Coins("CurrentCoins") == 3, 90);
			Run("click UI Root/UINemesisHUD/OnPause");
			Shown("UIPause");
			Run("click UI Root/UIPause/OnQuit");
			Shown("UIWorldMap");
			// Quitting from pause also takes back the 3 coins the vehicle had added.
			Assert.Equal(100, Coins("TotalCoins"));
			Assert.Empty(Engine.Exceptions);
		}

		[Fact]
		public void FuelRunsOutOnceAfterTheLimitAndTheEndlessRunGoesOnWithTheCoinsAndDistance()
		{
			Start(true);
			Run("frames 30");
			ToSky();
			float start = Time.time;
			Until(() => Count(NotifyType.VehicleEndReached) == 1, 330);
			// The fuel lasts the 10 s of RunVehicleMaxDuration, to within a tenth either way.
			Assert.InRange(Time.time - start, 9.9f, 10.1f);
			float x = Sky.transform.position.x;
			int coins = Coins("CurrentCoins");
			Assert.True(coins > 0);
			Until(() => Ground.gameObject.activeSelf, 30);
			Assert.Equal(RunnerPlane.Data, (RunnerPlane)(int)posted.Last(n => n.type == NotifyType.RunPlayerChanged).data["runnerplane"]);
			Assert.InRange(Ground.transform.position.x, x, x + 15f);
			Assert.Equal(coins, Coins("CurrentCoins"));
			// Nothing was saved under TotalCoins, so the total equals the run's coins, kept
			// through the switch back to the ground.
			Assert.Equal(coins, Coins("TotalCoins"));

			int meters = Udm.GetInt("RunPlayerDistance", 0);
			Run("frames 30");
			Assert.True(Ground.IsRunStarted());
			// Thirty frames, one second, add 8 to 12 meters, while VehicleEndReached stays at a
			// single post.
			Assert.InRange(Udm.GetInt("RunPlayerDistance", 0), meters + 8, meters + 12);
			Assert.Equal(coins, Coins("CurrentCoins"));
			Assert.Equal(1, Count(NotifyType.VehicleEndReached));
			Assert.DoesNotContain("VehicleTimer", Show());
			Assert.Empty(Engine.Exceptions);
		}
	}
}
