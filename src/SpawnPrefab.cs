using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Places a copy of source here when it starts.
	/// </summary>
	public class SpawnPrefab : MonoBehaviour
	{
		public GameObject source;

		void Start()
		{
			if (source == null)
			{
				return;
			}
			GameObject go = (GameObject)Instantiate(source);
			go.transform.parent = transform;
			go.transform.localPosition = Vector3.zero;
			go.SetActive(true);
		}
	}
}
