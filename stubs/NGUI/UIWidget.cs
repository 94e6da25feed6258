// Stand-in for the NGUI UI plugin's widgets and panels: they keep what is set on them (text,
// colour, alpha, depth, size, sprite, texture, toggle value); nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { Bottom }

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	/// <summary>Would size the widget to its pixels; there are no pixels here.</summary>
	public void MakePixelPerfect()
	{
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type { Sliced }
	public enum Flip { Nothing, Horizontally, Vertically, Both }

	public Type type;
	public Flip flip;
	public float fillAmount = 1f;
}

public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	public string spriteName;
}

public class UITexture : UIBasicSprite
{
	public Texture mainTexture;
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UIAtlas : MonoBehaviour
{
}

public class UIPanel : MonoBehaviour
{
	public int sortingOrder;
	public int startingRenderQueue = 3000;
}

public class UIRoot : MonoBehaviour
{
}

public class UIButton : MonoBehaviour
{
}

public class UIToggle : MonoBehaviour
{
	public bool value;
}

public class UIScrollView : MonoBehaviour
{
	/// <summary>Would scroll back to the start; the stand-in never scrolls.</summary>
	public void ResetPosition()
	{
	}
}
