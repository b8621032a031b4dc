using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Marks a curved piece of a section; the generator moves it under itself to be deleted on its
	/// own.
	/// </summary>
	public class GenerateCurvy : MonoBehaviour
	{
	}
}
