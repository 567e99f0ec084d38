// Stand-in for NGUI 3 (Tasharen Entertainment): UIWidget and the drawn widgets UILabel, UISprite and UITexture.
// Nothing is drawn: each widget keeps its values (text, sprite, colour, size).
using UnityEngine;

public partial class UIWidget : UIRect
{
	public enum Pivot
	{
		Center,
	}

	Color mColor = Color.white;
	public int width = 100;
	public int height = 100;
	public Pivot pivot = Pivot.Center;
	public float aspectRatio = 1f;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	// Left, bottom, right, top of the drawn area around the centre pivot.
	public Vector4 drawingDimensions
	{
		get { return new Vector4(-0.5f * width, -0.5f * height, 0.5f * width, 0.5f * height); }
	}

	// The size of the art is not known here: the widget keeps its size.
	public virtual void MakePixelPerfect()
	{
	}
}

public partial class UILabel : UIWidget
{
	public enum Overflow
	{
		ResizeHeight,
	}

	string mText = "";
	public int fontSize = 16;
	public Color effectColor = Color.black;
	public Overflow overflowMethod;
	public int spacingX;
	public bool multiLine = true;
	public int maxLineCount;

	public string text
	{
		get { return mText; }
		set { mText = string.IsNullOrEmpty(value) ? "" : value; }
	}

	public Vector2 printedSize
	{
		get { return localSize; }
	}
}

public partial class UISprite : UIWidget
{
	public string spriteName;
	public UIAtlas atlas;
	float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public partial class UITexture : UIWidget
{
	public Texture mainTexture;
}
