using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The run game state ("run"). The run data objects (each with a DataProcHolder) are kept in
	/// runData, filled by the loading state.
	/// </summary>
	public class GSRun : GameState
	{
		public static GameObject[] runData = new GameObject[0];

		private int coinsFromSky;
		private int jumps;
		private int doubleJumps;
		private RunnerPlane runnerPlane;

		public GSRun() { }

		public static GameObject GetRunDataObject(int index)
		{
			return index >= 0 && index < runData.Length ? runData[index] : null;
		}

		public static int GetRunDataCount()
		{
			return runData.Length;
		}

		/// <summary>The run distance to a fight's kaiju: its base distance target.</summary>
		public static int GetDistanceToKaiju(string fightName, int baseDistance)
		{
			return baseDistance;
		}

		/// <summary>Endless when the target distance is -1 or RunIsEndlessMode is set.</summary>
		public bool IsEndless()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			return udm.GetInt("RunLevelTargetDistance", 0) == -1 || udm.GetBool("RunIsEndlessMode", false);
		}

		/// <summary>True once RunPlayerDistance reaches a positive target; never in endless.</summary>
		public bool DistanceReached()
		{
			UserDataMgr udm = GameMgr.GetUDM();
			int target = udm.GetInt("RunLevelTargetDistance", 0);
			return !IsEndless() && target > 0 && udm.GetInt("RunPlayerDistance", 0) >= target;
		}

		public void AddCoinsFromSky(int coins)
		{
			coinsFromSky += coins;
		}

		public void IncrementJump()
		{
			jumps++;
		}

		public void IncrementDoubleJump()
		{
			doubleJumps++;
		}

		public void SetRunnerPlane(RunnerPlane plane)
		{
			runnerPlane = plane;
		}
	}
}
