// Stand-in for NGUI: the widgets (label, sprite, texture), the atlas and the panel, which only keep their state.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = new Color(1f, 1f, 1f, 1f);
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { Color c = color; c.a = value; color = c; }
	}
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
}
