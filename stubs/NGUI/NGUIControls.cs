// Stand-in for NGUI: progress bar, slider, toggle, grid, the UI camera and NGUITools.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	float mValue = 1f;

	public float value
	{
		get { return mValue; }
		set { mValue = Mathf.Clamp(value, 0f, 1f); }
	}
}

public class UISlider : UIProgressBar
{
}

public class UIToggle : MonoBehaviour
{
}

/// <summary>Lays its active children out in one row, cellWidth apart.</summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	bool mReposition;

	/// <summary>Asks for a Reposition on the grid's next Update (after this frame's destroys).</summary>
	public bool repositionNow
	{
		set { mReposition = value; }
	}

	public void Reposition()
	{
		mReposition = false;
		int i = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf)
				continue;
			child.localPosition = new Vector3(i * cellWidth, 0f, 0f);
			i++;
		}
	}

	void Update()
	{
		if (mReposition)
			Reposition();
	}
}

/// <summary>Marks a camera as the one that draws the UI.</summary>
public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> list = new List<UICamera>();

	/// <summary>The camera of the first enabled UICamera, or null.</summary>
	public static Camera mainCamera
	{
		get
		{
			list.RemoveAll(c => c == null);
			return list.Count > 0 ? list[0].GetComponent<Camera>() : null;
		}
	}

	void OnEnable() { list.Add(this); }

	void OnDisable() { list.Remove(this); }
}

public static class NGUITools
{
	public static float soundVolume = 1f;

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null)
			go.SetActive(state);
	}

	/// <summary>A copy of prefab as a child of parent, at its origin.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = (GameObject)Object.Instantiate(prefab);
		go.transform.parent = parent.transform;
		go.layer = parent.layer;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = new Vector3(1f, 1f, 1f);
		return go;
	}
}
