// Stands in for NGUI's widgets (UIRect, UIWidget, UISprite, UILabel, UITexture): they hold their state and
// draw nothing; a widget's corners are measured from its transform and size around its centre.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
}

public class UIWidget : UIRect
{
	Color _color = Color.white;
	int _width = 100;
	int _height = 100;
	int _depth;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public float alpha
	{
		get { return _color.a; }
		set { _color.a = value; }
	}

	public int depth
	{
		get { return _depth; }
		set { _depth = value; }
	}

	public int width
	{
		get { return _width; }
		set { _width = Mathf.Max(value, 2); }
	}

	public int height
	{
		get { return _height; }
		set { _height = Mathf.Max(value, 2); }
	}

	// Bottom-left, top-left, top-right, bottom-right, in world space (pivot in the centre).
	public Vector3[] worldCorners
	{
		get
		{
			float x0 = -0.5f * _width;
			float y0 = -0.5f * _height;
			float x1 = x0 + _width;
			float y1 = y0 + _height;
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(x0, y0, 0f)),
				t.TransformPoint(new Vector3(x0, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y1, 0f)),
				t.TransformPoint(new Vector3(x1, y0, 0f))
			};
		}
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}
}

public class UISprite : UIWidget
{
	string _spriteName;
	UIAtlas _atlas;
	float _fillAmount = 1f;

	public string spriteName
	{
		get { return _spriteName; }
		set { _spriteName = value; }
	}

	public UIAtlas atlas
	{
		get { return _atlas; }
		set { _atlas = value; }
	}

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}
}

public class UILabel : UIWidget
{
	string _text = "";

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}
}

public class UITexture : UIWidget
{
	Texture _mainTexture;

	public Texture mainTexture
	{
		get { return _mainTexture; }
		set { _mainTexture = value; }
	}
}
