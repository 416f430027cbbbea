// Stand-in for the NGUI UI kit: widgets (sprite, label, texture), panel, atlas, font, anchor, scroll bar. They keep state; nothing is drawn.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	// Serialized, as the kit's are, so that Instantiate copies them.
	[SerializeField] Color mColor = Color.white;
	[SerializeField] int mDepth;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] protected Material mMaterial;
	[SerializeField] Texture mTexture;

	public Pivot pivot = Pivot.Center;

	public virtual Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { Color c = mColor; c.a = value; color = c; }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public virtual int width
	{
		get { return mWidth; }
		set { mWidth = value < 2 ? 2 : value; }
	}

	public virtual int height
	{
		get { return mHeight; }
		set { mHeight = value < 2 ? 2 : value; }
	}

	public virtual int minWidth { get { return 2; } }

	public virtual Material material
	{
		get { return mMaterial; }
		set { mMaterial = value; }
	}

	public virtual Texture mainTexture
	{
		get { return mTexture; }
		set { mTexture = value; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	/// <summary>Nothing is drawn, so the size stays as it is.</summary>
	public virtual void MakePixelPerfect()
	{
	}
}

public class UIBasicSprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	[SerializeField] float mFillAmount = 1f;

	public Type type = Type.Simple;
	public Flip flip = Flip.Nothing;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	// Typed Object so that a placeholder sprite is not given a blank atlas child; it holds a UIAtlas.
	[SerializeField] Object mAtlas;
	[SerializeField] string mSpriteName = "";

	public UIAtlas atlas
	{
		get { return mAtlas as UIAtlas; }
		set { mAtlas = value; }
	}

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value ?? ""; }
	}

	public override Texture mainTexture
	{
		get { return atlas != null ? atlas.texture : base.mainTexture; }
		set { base.mainTexture = value; }
	}
}

public class UITexture : UIBasicSprite
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UILabel : UIWidget
{
	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Overflow mOverflow = Overflow.ShrinkContent;
	// Typed Object so that a placeholder label is not given a blank font child; it holds a UIFont.
	[SerializeField] Object mFont;

	public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
	public UIFont bitmapFont
	{
		get { return mFont as UIFont; }
		set { mFont = value; }
	}
	public Font trueTypeFont;
	public FontStyle fontStyle = FontStyle.Normal;
	public Effect effectStyle = Effect.None;
	public Color effectColor = Color.black;
	public Vector2 effectDistance = Vector2.one;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			ProcessText();
		}
	}

	public int fontSize
	{
		get { return mFontSize; }
		set
		{
			mFontSize = value;
			ProcessText();
		}
	}

	public Overflow overflowMethod
	{
		get { return mOverflow; }
		set
		{
			mOverflow = value;
			ProcessText();
		}
	}

	/// <summary>The label's own material, made blank on first use as a font's would be.</summary>
	public override Material material
	{
		get
		{
			if (mMaterial == null)
			{
				mMaterial = new Material((Shader)null);
				mMaterial.name = "LabelMaterial";
			}
			return mMaterial;
		}
		set { mMaterial = value; }
	}

	/// <summary>Resizes the label to its text where its overflow says so (size by character count).</summary>
	public void ProcessText()
	{
		if (mOverflow == Overflow.ResizeFreely)
		{
			Vector2 size = NGUIText.CalculatePrintedSize(mText, mFontSize, 0);
			width = Mathf.RoundToInt(size.x);
			height = Mathf.RoundToInt(size.y);
		}
		else if (mOverflow == Overflow.ResizeHeight)
		{
			Vector2 size = NGUIText.CalculatePrintedSize(mText, mFontSize, width);
			height = Mathf.RoundToInt(size.y);
		}
	}

	/// <summary>Links are not laid out, so no position is on one.</summary>
	public string GetUrlAtPosition(Vector3 worldPos)
	{
		return null;
	}
}

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;

	public int depth;
	public int startingRenderQueue = 3000;
	public bool generateNormals;
	public Vector2 clipOffset = Vector2.zero;
	/// <summary>Centre x, y and size z (width), w (height) of the clip area, before the offset.</summary>
	public Vector4 baseClipRegion = Vector4.zero;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public Vector4 finalClipRegion
	{
		get { return new Vector4(baseClipRegion.x + clipOffset.x, baseClipRegion.y + clipOffset.y, baseClipRegion.z, baseClipRegion.w); }
	}

	public float width { get { return baseClipRegion.z; } }

	public float height { get { return baseClipRegion.w; } }
}

public class UIAtlas : MonoBehaviour
{
	[SerializeField] Material mMaterial;

	/// <summary>The atlas material, made blank on first use as the asset would hold one.</summary>
	public Material spriteMaterial
	{
		get
		{
			if (mMaterial == null)
			{
				mMaterial = new Material((Shader)null);
				mMaterial.name = name;
			}
			return mMaterial;
		}
		set { mMaterial = value; }
	}

	public Texture texture
	{
		get { return mMaterial != null ? mMaterial.mainTexture : null; }
	}
}

public class UIFont : MonoBehaviour
{
}

public class UIAnchor : MonoBehaviour
{
	public enum Side
	{
		BottomLeft,
		Left,
		TopLeft,
		Top,
		TopRight,
		Right,
		BottomRight,
		Bottom,
		Center,
	}

	public Side side = Side.Center;
}

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIProgressBar : UIWidgetContainer
{
	[SerializeField] float mValue = 1f;
	[SerializeField] float mAlpha = 1f;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public System.Collections.Generic.List<EventDelegate> onChange = new System.Collections.Generic.List<EventDelegate>();

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == mValue)
			{
				return;
			}
			mValue = v;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>Alpha of the bar, passed on to its widgets.</summary>
	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = value;
			if (foregroundWidget != null)
			{
				foregroundWidget.alpha = value;
			}
			if (backgroundWidget != null)
			{
				backgroundWidget.alpha = value;
			}
		}
	}
}

public class UIScrollBar : UIProgressBar
{
}
