using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// Destroys its object once its right edge (its box collider's, else its position) is
	/// distance units behind the left edge of the main camera's view.
	/// </summary>
	public class DeleteObject : MonoBehaviour
	{
		public float distance = 20f;

		void Update()
		{
			Camera cam = Camera.main;
			if (cam == null)
			{
				return;
			}
			float left = cam.transform.position.x - cam.orthographicSize * Screen.width / Screen.height;
			BoxCollider2D box = GetComponent<BoxCollider2D>();
			float right = box != null ? box.bounds.max.x : transform.position.x;
			if (right < left - distance)
			{
				Destroy(gameObject);
			}
		}
	}
}
