using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The visual of the active power-up; the runner passes it the seconds left each frame.
	/// </summary>
	public class PowerUpController : MonoBehaviour
	{
		public void UpdateTime(float t)
		{
		}
	}
}
