using UnityEngine;
using AStar;

/// <summary>
/// The game's own NGUI helpers for building the map: the tile table, the tile sprites and their
/// placement inside a tile.
/// </summary>
public static class NGUITools2
{
	/// <summary>
	/// Builds a table root under parent holding xCount * yCount square widgets of the given size and
	/// depth, centred on the root. Cell [x, y] has x growing rightwards and y upwards. Each cell has a
	/// box collider on the AStar ray layer, so clicks and the hero's raycast find it.
	/// </summary>
	public static UIWidget[,] AddWidgetTable(GameObject parent, int xCount, int yCount, int size, int depth, out GameObject root)
	{
		root = AddChild (parent, "Table");
		int mask = (int)AStarManager.Instance.rayLayer;
		int layer = parent.layer;
		for (int i = 31; i >= 0; --i)
		{
			if ((mask & (1 << i)) != 0)
			{
				layer = i;
			}
		}
		UIWidget[,] widgets = new UIWidget[xCount, yCount];
		for (int x = 0; x < xCount; ++x)
		{
			for (int y = 0; y < yCount; ++y)
			{
				GameObject go = AddChild (root, "Tile_" + x + "_" + y);
				go.layer = layer;
				go.transform.localPosition = new Vector3 ((x - (xCount - 1) / 2f) * size, (y - (yCount - 1) / 2f) * size, 0f);
				UIWidget w = go.AddComponent<UIWidget> ();
				w.width = size;
				w.height = size;
				w.depth = depth;
				go.AddComponent<BoxCollider> ().size = new Vector3 (size, size, 0f);
				widgets [x, y] = w;
			}
		}
		return widgets;
	}

	/// <summary>
	/// Adds a square sprite of the given size, less padding on each side, under parent.
	/// </summary>
	public static UISprite AddSprite(GameObject parent, UIAtlas atlas, string spriteName, UIBasicSprite.Type type, int depth, int size, int padding)
	{
		GameObject go = AddChild (parent, spriteName);
		UISprite sp = go.AddComponent<UISprite> ();
		sp.atlas = atlas;
		sp.spriteName = spriteName;
		sp.type = type;
		sp.depth = depth;
		sp.width = size - 2 * padding;
		sp.height = size - 2 * padding;
		return sp;
	}

	/// <summary>
	/// Places w, a child of target, so that its pivot point (one of the nine) lies on the same pivot
	/// point of target, e.g. Bottom puts both bottom edges together.
	/// </summary>
	public static void Constrain(UIWidget w, UIWidget.Pivot pivot, UIWidget target)
	{
		string name = pivot.ToString ();
		float dx = name.Contains ("Left") ? -1f : name.Contains ("Right") ? 1f : 0f;
		float dy = name.Contains ("Bottom") ? -1f : name.Contains ("Top") ? 1f : 0f;
		w.transform.localPosition = new Vector3 (dx * (target.width - w.width) / 2f, dy * (target.height - w.height) / 2f, w.transform.localPosition.z);
	}

	/// <summary>
	/// Grows the widget by some pixels each way so neighbouring tiles leave no seam.
	/// </summary>
	public static void AddPixels(UIWidget w, int pixels)
	{
		w.width += pixels;
		w.height += pixels;
	}

	public static void RemoveTween<T>(T tween) where T : UITweener
	{
		if (tween != null)
		{
			Object.Destroy (tween);
		}
	}

	static GameObject AddChild(GameObject parent, string name)
	{
		GameObject go = new GameObject (name);
		go.transform.SetParent (parent.transform, false);
		go.layer = parent.layer;
		return go;
	}
}
