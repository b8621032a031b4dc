using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Pop-up for gems the platform awards: adds them to TotalGems and shows itself.
	/// </summary>
	public class UIGemReward : MonoBehaviour
	{
		public void awardGems(int gems)
		{
			UserDataMgr udm = GameMgr.GetUDM();
			udm.SetInt("TotalGems", udm.GetInt("TotalGems", 0) + gems);
			gameObject.SetActive(true);
		}
	}
}
