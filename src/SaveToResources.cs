/*
 * Tags a GameObject with a resources type and an include flag.
 */
namespace LORVINEX
{
	using UnityEngine;
	
	
	public class SaveToResources : MonoBehaviour
	{
		public ResourcesType type;
		public bool include = true;
	}
}
