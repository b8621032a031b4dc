using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The 2D bounds of the object and its children, measured by Fit.
	/// </summary>
	public class BoundingBox : MonoBehaviour
	{
		public Bounds bounds;

		public void Fit()
		{
			bounds = Util.GetBounds2D(gameObject);
		}
	}
}
