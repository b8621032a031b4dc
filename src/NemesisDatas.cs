using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The two players of a nemesis (multiplayer) match; false and empty in single player.
	/// </summary>
	public static class NemesisDatas
	{
		public static bool MultiPlayer;
		public static Texture Player1AvatarTexture;
		public static Texture Player2AvatarTexture;
	}
}
