// Stands in for NGUI's UIPanel, UIGrid, UICamera and UIAtlas: a panel keeps its depth and clip region, a grid
// lays its active children out in cells, the UI camera finds no widget under a pointer (nothing is drawn).
using UnityEngine;

public class UIPanel : UIRect
{
	// Clip region (centre x, y, width, height) as set up in the scene.
	public Vector4 baseClipRegion;

	Vector2 _clipOffset;
	int _depth;

	public Vector2 clipOffset
	{
		get { return _clipOffset; }
		set { _clipOffset = value; }
	}

	public int depth
	{
		get { return _depth; }
		set { _depth = value; }
	}

	public float height
	{
		get { return baseClipRegion.w; }
	}
}

public class UIGrid : MonoBehaviour
{
	public enum Arrangement
	{
		Horizontal,
		Vertical
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	// Active children, in order, one cell apart: left to right, or top to bottom.
	public void Reposition()
	{
		Transform t = transform;
		int index = 0;
		for (int i = 0; i < t.childCount; i++)
		{
			Transform child = t.GetChild(i);
			if (!child.gameObject.activeInHierarchy)
			{
				continue;
			}
			float z = child.localPosition.z;
			child.localPosition = arrangement == Arrangement.Horizontal ? new Vector3(cellWidth * index, 0f, z) : new Vector3(0f, -cellHeight * index, z);
			index++;
		}
	}
}

public class UICamera : MonoBehaviour
{
	Camera _cachedCamera;

	// No pointer ever rests over a widget here: nothing is drawn, so world taps are never blocked.
	public static GameObject hoveredObject
	{
		get { return null; }
	}

	public Camera cachedCamera
	{
		get
		{
			if (_cachedCamera == null)
			{
				_cachedCamera = GetComponent<Camera>();
			}
			return _cachedCamera;
		}
	}
}

public class UIAtlas : MonoBehaviour
{
}
