using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Marks a civilian of the run; pits disable it.
	/// </summary>
	public class CivilianMovement : MonoBehaviour
	{
	}
}
