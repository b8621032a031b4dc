using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Marks one step of an attack's animation; DataRobotAttack collects them from its children.
	/// </summary>
	public class AttackStep : MonoBehaviour
	{
	}
}
