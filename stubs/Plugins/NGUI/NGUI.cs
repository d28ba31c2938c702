// Stand-in for the NGUI plug-in types the in-game scene uses (global namespace, as in NGUI):
// they keep what is set on them and draw nothing.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite
	{
		public string name;
		public Rect outer;
	}

	public Texture texture;

	/** No atlas data is loaded here: no sprite is found. */
	public Sprite GetSprite(string name)
	{
		return null;
	}
}

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public bool isChanged;

	public float alpha {
		get { return color.a; }
		set { color.a = value; isChanged = true; }
	}

	public virtual void MakePixelPerfect()
	{
		isChanged = true;
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public UIAtlas.Sprite sprite;

	public override void MakePixelPerfect()
	{
		// The size of the sprite's outer rect, in pixels.
		if (null != sprite) transform.localScale = new Vector3(sprite.outer.width, sprite.outer.height, 1f);
		isChanged = true;
	}
}

public class UITexture : UIWidget
{
	public Texture mainTexture;
}

public class UIPanel : MonoBehaviour
{
	/** Nothing is drawn, so there is nothing to refresh. */
	public void Refresh()
	{
	}

	/** Looks up the root again, after the panel was moved under another one: no panel here uses its root. */
	public void ResetRoot()
	{
	}
}

public class UIRoot : MonoBehaviour
{
}

public class UICamera : MonoBehaviour
{
	public static bool EnableProcessTouch = true;
	public static bool EnableProcessOthers = true;
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;

	public GameObject CachedGameObject { get { return gameObject; } }

	/** Nothing is drawn, so the pressed colour shows nowhere. */
	public void PressColor(bool isPressed)
	{
	}
}

/** A button hit area in NGUI local coordinates, tested by code. */
public class UIButtonCode : MonoBehaviour
{
	public Rect rect;
}

public class UINumber : MonoBehaviour
{
	public uint Value;
	public int SelectedSign;
	public bool IsInit { get; private set; }

	public GameObject gameObjectCache { get { return gameObject; } }

	public void Init()
	{
		IsInit = true;
	}

	public void ForceSetValue(uint value)
	{
		Value = value;
	}
}
