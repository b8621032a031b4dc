using System;
using UnityEngine;

namespace LORVINEX
{
	/// <summary>
	/// The world map's globe, in viewport coordinates. The cities sit around it in WorldCity
	/// order; the focused city faces the viewer and cities on the far side cannot be placed.
	/// </summary>
	public class GlobeController : MonoBehaviour
	{
		private const float RADIUS = 0.3f;
		private const float SLOT_STEP = 0.05f;

		private Vector3 center = new Vector3(0.5f, 0.5f, 0f);
		private WorldCity focus;

		public void FocusRunCity()
		{
			GameObject go = GSRun.GetRunDataObject(GameMgr.GetUDM().GetInt("RunCurrentLevel", 0));
			DataProcHolder holder = go != null ? go.GetComponent<DataProcHolder>() : null;
			if (holder != null)
			{
				focus = holder.city;
			}
		}

		public void AlignCenterToViewport(Vector3 viewPos)
		{
			center = new Vector3(viewPos.x, viewPos.y, 0f);
		}

		public void SpinAndFocus(WorldCity city, float spinTime, float focusTime)
		{
			focus = city;
		}

		public Vector3 GetGlobeVPPos()
		{
			return center;
		}

		/// <summary>
		/// The viewport position of a city's slot, or Vector3.back when it cannot be placed.
		/// </summary>
		public Vector3 GetObjectPos(WorldCity city, string slot)
		{
			if (city == WorldCity.None)
			{
				return Vector3.back;
			}
			int count = Enum.GetNames(typeof(WorldCity)).Length - 1;
			float angle = ((int)city - (int)focus) * 2f * Mathf.PI / count;
			if (Math.Cos(angle) < 0f)
			{
				return Vector3.back;
			}
			int slotIndex;
			int.TryParse(slot, out slotIndex);
			return center + new Vector3(RADIUS * (float)Math.Sin(angle), SLOT_STEP * slotIndex, 0f);
		}
	}
}
