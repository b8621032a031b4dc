/*
 * Boots the game on a remote-config file chosen per test and checks where boost prices, runner
 * tuning, level rewards, the single-fight flag and mystery-box odds come from: the file, or their
 * defaults when the file gives nothing usable. Each test that picks a file calls SwrveFile before
 * BootToMap, because the file has to be in place before boot. Dispose puts back the variable the
 * process started with. TheSampleRemoteConfigReachesTheGame leaves SWRVE_RESOURCES as it found it.
 */
using System;
using System.IO;
using System.Linq;
using LORVINEX;
using LorvinexHost;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ConfigTests : TestScene
	{
		/// <summary>
		/// Read when the test object is built, before any SwrveFile call, so Dispose can restore
		/// the earlier value, null included.
		/// </summary>
		readonly string oldSwrve = Environment.GetEnvironmentVariable("SWRVE_RESOURCES");

		public override void Dispose()
		{
			// Restoring before base.Dispose means a later test that boots without SwrveFile does
			// not pick up this test's path.
			Environment.SetEnvironmentVariable("SWRVE_RESOURCES", oldSwrve);
			base.Dispose();
		}

		/// <summary>Serves json (or, when null, nothing) as the Swrve resources from the next boot on.</summary>
		void SwrveFile(string json)
		{
			string path = Path.Combine(dataDir, "swrve.json");
			// The directory is created first because File.WriteAllText throws when a directory on
			// the path is missing.
			Directory.CreateDirectory(dataDir);
			// With null no file is written, but the variable still names the path; this is how
			// WithoutResourcesEverythingKeepsItsDefault boots with no resources.
			if (json != null)
				File.WriteAllText(path, json);
			Environment.SetEnvironmentVariable("SWRVE_RESOURCES", path);
		}

		static DataRunBoosts.Info RunBoost(DataRunBoosts.LogicType logic)
		{
			// These costs are the fallbacks: an asserted 1 gem or 2 coins means the config gave no
			// usable value for that field.
			return new DataRunBoosts.Info { logic = logic, costGems = 1, costCoins = 2 };
		}

		static DataRobotBoosts.Info RobotBoost(string effect)
		{
			DataRobotBoosts.Info info = new DataRobotBoosts.Info();
			Scene.Set(info, "effectName", effect);
			Scene.Set(info, "costGems", 1);
			Scene.Set(info, "costCoins", 2);
			return info;
		}

		[Fact]
		public void TheSampleRemoteConfigReachesTheGame()
		{
			BootToMap();
			Assert.Equal(10, RunBoost(DataRunBoosts.LogicType.Revive).GetCostGems());
			Assert.Equal(500, RunBoost(DataRunBoosts.LogicType.Revive).GetCostCoins());
			Assert.Equal(400, RobotBoost("RobotHealth").GetCostCoins());
			Assert.True(GameObject.Find("UIWorldMap").GetComponent<UIWorldMap>().IsSingleFightEnabled());

			GameObject sky = new GameObject("Runner_Sky");
			sky.SetActive(false);
			// Private invokes GetSwrveVehicleTimeLimit by name with "Runner_Sky" and a fallback of
			// 3f; the config gives 10, and with no resources the 3 comes back.
			Assert.Equal(10f, (float)Private(sky.AddComponent<RunnerSky>(), "GetSwrveVehicleTimeLimit", "Runner_Sky", 3f));
			GameObject ground = new GameObject("Runner_Ground");
			ground.SetActive(false);
			RunnerGround rg = ground.AddComponent<RunnerGround>();
			Private(rg, "loadRunnerSwrveVariables");
			// loadRunnerSwrveVariables is expected to fill speedTarget with two steps: speed 10
			// from distance 0 and speed 12 from distance 1000.
			Assert.Equal(new[] { 0f, 1000f }, rg.speedTarget.Select(d => d.distance));
			Assert.Equal(new[] { 10f, 12f }, rg.speedTarget.Select(d => d.speed));

			DataLevelRewards rewards = GameMgr.Instance.GetDataLevelRewards();
			Assert.Equal("Starter Gems", rewards.infoSet[0].GetLocName());
			Assert.Equal(DataLevelRewards.RewardType.RobotHP, rewards.infoSet[2].GetRewardType());
			Assert.Equal("50", rewards.infoSet[2].GetRewardValue());

			DataBoxPrize.PrizeResult prize = DataBoxPrize.GetRandomPrize();
			// The draw is random, so the test checks only that the type and amount form one of the
			// listed pairs.
			Assert.Contains(prize.type + " " + prize.amount, new[] { "Coins 100", "Coins 500", "Gems 5", "Gems 20", "None 0" });
		}

		[Fact]
		public void PricesTakeGemsThenCoinsAndFallBackWhenAbsentOrBad()
		{
			// Revive's "x, 7" has a bad gem field, so gems fall back to 1 while coins become 7.
			// The single value "4" sets only HeadStart's gems, and coins stay at 2. Shield's
			// "6\n70" shows a newline also separates the fields. PowerUpTime and Laser have no
			// entry and keep their defaults.
			SwrveFile("{\"BoostPrices\": {\"Revive\": \"x, 7\", \"HeadStart\": \"4\", \"Shield\": \"6\\n70\"}}");
			BootToMap();
			Assert.Equal(1, RunBoost(DataRunBoosts.LogicType.Revive).GetCostGems());
			Assert.Equal(7, RunBoost(DataRunBoosts.LogicType.Revive).GetCostCoins());
			Assert.Equal(4, RunBoost(DataRunBoosts.LogicType.HeadStart).GetCostGems());
			Assert.Equal(2, RunBoost(DataRunBoosts.LogicType.HeadStart).GetCostCoins());
			Assert.Equal(1, RunBoost(DataRunBoosts.LogicType.PowerUpTime).GetCostGems());
			Assert.Equal(6, RobotBoost("Shield").GetCostGems());
			Assert.Equal(70, RobotBoost("Shield").GetCostCoins());
			Assert.Equal(2, RobotBoost("Laser").GetCostCoins());
		}

		[Fact]
		public void WithoutResourcesEverythingKeepsItsDefault()
		{
			SwrveFile(null);
			BootToMap();
			Assert.Equal(2, RunBoost(DataRunBoosts.LogicType.Revive).GetCostCoins());
			Assert.Equal(2, RobotBoost("RobotHealth").GetCostCoins());
			Assert.True(GameObject.Find("UIWorldMap").GetComponent<UIWorldMap>().IsSingleFightEnabled());
			GameObject sky = new GameObject("Runner_Sky");
			sky.SetActive(false);
			Assert.Equal(3f, (float)Private(sky.AddComponent<RunnerSky>(), "GetSwrveVehicleTimeLimit", "Runner_Sky", 3f));
			DataBoxPrize.PrizeResult prize = DataBoxPrize.GetRandomPrize();
			Assert.Equal(PrizeType.Coins, prize.type);
			Assert.Equal(100, prize.amount);
		}

		[Fact]
		public void MysteryBoxDrawsTypesAndAmountsByWeight()
		{
			const string extras = "\"uid\": \"u\", \"name\": \"n\", \"item_class\": \"\", \"description\": \"\", \"category\": \"\"";
			// Weights 75 and 25 split box draws between coins and gems, so about 3000 of 4000 are
			// coins. Coin weights 1 and 3 make three quarters of those 30, about 2250. Each range
			// allows 200 either way.
			SwrveFile("{\"MysteryBoxPercentages\": {" + extras + ", \"PercentageID0\": \"75, 1\", \"PercentageID1\": \"25, 2\"}," +
				"\"CoinsPercentages\": {" + extras + ", \"ChanceValue0\": \"1, 10\", \"ChanceValue1\": \"3, 30\"}," +
				"\"GemsPercentages\": {" + extras + ", \"ChanceValue0\": \"1, 2\"}}");
			BootToMap();
			int coins = 0, thirty = 0;
			for (int i = 0; i < 4000; i++)
			{
				DataBoxPrize.PrizeResult p = DataBoxPrize.GetRandomPrize();
				Assert.Contains(p.type + " " + p.amount, new[] { "Coins 10", "Coins 30", "Gems 2" });
				coins += p.type == PrizeType.Coins ? 1 : 0;
				thirty += p.amount == 30 ? 1 : 0;
			}
			Assert.InRange(coins, 2800, 3200);
			Assert.InRange(thirty, 2050, 2450);
		}

		[Fact]
		public void LevelRewardsLoadSortedAndLinkedAndTakeTwoDigitKeys()
		{
			// Key "1" leaves the first reward as it was, while "02" replaces the second. "03" has
			// a non-number field, so updating is expected to throw and leave the third unchanged.
			// IsEnabled "0" turns single fights off.
			SwrveFile("{\"DataLevelRewards.3\": {\"1\": \"A,a,1,5\", \"02\": \"Big Bag\\nlots,1,900\", \"03\": \"Bad,b,x,1\"}," +
				"\"SingleKaijuFight\": {\"IsEnabled\": \"0\"}}");
			BootToMap();
			Assert.False(GameObject.Find("UIWorldMap").GetComponent<UIWorldMap>().IsSingleFightEnabled());

			DataLevelRewards rewards = GameMgr.Instance.GetDataLevelRewards();
			// Rewards are expected sorted by level requirement and chained through prevReward and
			// nextReward, and the first has no predecessor.
			Assert.Equal(new[] { 2, 4, 6 }, rewards.infoSet.Select(i => i.GetLevelReq()));
			Assert.Null(rewards.infoSet[0].prevReward);
			Assert.Same(rewards.infoSet[1], rewards.infoSet[0].nextReward);
			Assert.Same(rewards.infoSet[1], rewards.infoSet[2].prevReward);

			Assert.ThrowsAny<Exception>(() => rewards.UpdateSwrveDataLevelRewards());
			Assert.Equal("Gem Pouch", rewards.infoSet[0].GetLocName());
			Assert.Equal("Big Bag", rewards.infoSet[1].GetLocName());
			Assert.Equal("lots", rewards.infoSet[1].GetLocDesc());
			Assert.Equal("900", rewards.infoSet[1].GetRewardValue());
			Assert.Equal("Tough Hide", rewards.infoSet[2].GetLocName());
		}
	}
}
