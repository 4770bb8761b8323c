// Stand-in for NGUI (Tasharen Entertainment's UI plug-in for Unity): rects, widgets, panels and atlases. Drawing is not rebuilt.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Base of widgets and panels: anchors that make the rect follow a target.</summary>
public abstract class UIRect : MonoBehaviour
{
    [Serializable]
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    // Each side sits at lerp(target's min, target's max, relative) + absolute, in the parent's space.
    public AnchorPoint leftAnchor = new AnchorPoint(0f);
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);
    public AnchorPoint topAnchor = new AnchorPoint(1f);

    public abstract float alpha { get; set; }

    public Transform cachedTransform
    {
        get { return transform; }
    }

    public GameObject cachedGameObject
    {
        get { return gameObject; }
    }

    /// <summary>Anchors all four sides to the target's rect (a point for a plain Transform).</summary>
    public void SetAnchor(Transform t)
    {
        leftAnchor.target = t;
        rightAnchor.target = t;
        bottomAnchor.target = t;
        topAnchor.target = t;
        UpdateAnchors();
    }

    /// <summary>Anchors the sides to the target's rect, inset by the given pixel offsets.</summary>
    public void SetAnchor(GameObject go, int left, int bottom, int right, int top)
    {
        Transform t = go != null ? go.transform : null;
        SetSide(leftAnchor, t, 0f, left);
        SetSide(bottomAnchor, t, 0f, bottom);
        SetSide(rightAnchor, t, 1f, right);
        SetSide(topAnchor, t, 1f, top);
        UpdateAnchors();
    }

    private static void SetSide(AnchorPoint anchor, Transform t, float relative, int absolute)
    {
        anchor.target = t;
        anchor.relative = relative;
        anchor.absolute = absolute;
    }

    // Local rect around the pivot (centre); a panel or widget overrides it.
    internal virtual Rect localRect
    {
        get { return new Rect(0f, 0f, 0f, 0f); }
    }

    // Widgets take a new size from their anchors; other rects only move.
    internal virtual void SetAnchoredSize(float width, float height, bool setWidth, bool setHeight)
    {
    }

    protected void Update()
    {
        UpdateAnchors();
    }

    /// <summary>Moves (and for widgets resizes) the rect so its anchored sides sit where the anchors say.</summary>
    protected void UpdateAnchors()
    {
        bool horizontal = leftAnchor.target != null || rightAnchor.target != null;
        bool vertical = bottomAnchor.target != null || topAnchor.target != null;
        if (!horizontal && !vertical)
        {
            return;
        }
        Transform t = transform;
        Vector3 pos = t.localPosition;
        Vector3 scale = t.localScale;
        Rect own = localRect;
        float left = pos.x + own.xMin * scale.x;
        float right = pos.x + own.xMax * scale.x;
        float bottom = pos.y + own.yMin * scale.y;
        float top = pos.y + own.yMax * scale.y;
        left = SideOf(leftAnchor, true, left);
        right = SideOf(rightAnchor, true, right);
        bottom = SideOf(bottomAnchor, false, bottom);
        top = SideOf(topAnchor, false, top);
        t.localPosition = new Vector3((left + right) * 0.5f, (bottom + top) * 0.5f, pos.z);
        float width = scale.x != 0f ? (right - left) / Mathf.Abs(scale.x) : 0f;
        float height = scale.y != 0f ? (top - bottom) / Mathf.Abs(scale.y) : 0f;
        SetAnchoredSize(width, height, horizontal && width > 0f, vertical && height > 0f);
    }

    private float SideOf(AnchorPoint anchor, bool horizontal, float current)
    {
        if (anchor.target == null)
        {
            return current;
        }
        // The target's rect corners, in this rect's parent space.
        UIRect rect = anchor.target.GetComponent<UIRect>();
        Rect r = rect != null ? rect.localRect : new Rect(0f, 0f, 0f, 0f);
        Transform parent = transform.parent;
        float min = float.MaxValue;
        float max = float.MinValue;
        for (int i = 0; i < 4; i++)
        {
            Vector3 corner = new Vector3((i & 1) == 0 ? r.xMin : r.xMax, (i & 2) == 0 ? r.yMin : r.yMax, 0f);
            Vector3 p = anchor.target.TransformPoint(corner);
            if (parent != null)
            {
                p = parent.InverseTransformPoint(p);
            }
            float v = horizontal ? p.x : p.y;
            min = Mathf.Min(min, v);
            max = Mathf.Max(max, v);
        }
        return Mathf.Lerp(min, max, anchor.relative) + anchor.absolute;
    }
}

/// <summary>A rectangle of the UI with a size, depth and colour; centre-pivoted.</summary>
public class UIWidget : UIRect
{
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;

    // When set, size changes also resize the BoxCollider.
    public bool autoResizeBoxCollider;

    public int width
    {
        get { return mWidth; }
    }

    public int height
    {
        get { return mHeight; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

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

    /// <summary>Sets width and height (at least 2 pixels, as NGUI), keeping the centre.</summary>
    public void SetDimensions(int w, int h)
    {
        w = Mathf.Max(w, 2);
        h = Mathf.Max(h, 2);
        if (w == mWidth && h == mHeight)
        {
            return;
        }
        mWidth = w;
        mHeight = h;
        if (autoResizeBoxCollider)
        {
            ResizeCollider();
        }
    }

    /// <summary>Sizes the BoxCollider on this object to the widget's rect.</summary>
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box != null)
        {
            box.center = Vector3.zero;
            box.size = new Vector3(mWidth, mHeight, 0f);
        }
    }

    /// <summary>The widget's rect in its own local space.</summary>
    public Bounds CalculateBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(mWidth, mHeight, 0f));
    }

    internal override Rect localRect
    {
        get { return new Rect(-mWidth * 0.5f, -mHeight * 0.5f, mWidth, mHeight); }
    }

    internal override void SetAnchoredSize(float w, float h, bool setWidth, bool setHeight)
    {
        SetDimensions(setWidth ? Mathf.FloorToInt(w + 0.5f) : mWidth, setHeight ? Mathf.FloorToInt(h + 0.5f) : mHeight);
    }
}

public class UISprite : UIWidget
{
    [SerializeField] private UIAtlas mAtlas;
    [SerializeField] private string mSpriteName = "";

    public UIAtlas atlas
    {
        get { return mAtlas; }
        set { mAtlas = value; }
    }

    public string spriteName
    {
        get { return mSpriteName; }
        set { mSpriteName = value ?? ""; }
    }
}

public class UILabel : UIWidget
{
    [SerializeField] private string mText = "";

    public string text
    {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UITexture : UIWidget
{
    [SerializeField] private Texture mTexture;

    public Texture mainTexture
    {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

/// <summary>A panel draws its child widgets; here it keeps alpha, depth and the clip region.</summary>
public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    // Centre (x, y) and size (z, w); clipping is on when the size is non-zero.
    [SerializeField] private Vector4 mClipRange = Vector4.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    private bool clipped
    {
        get { return mClipRange.z > 0f && mClipRange.w > 0f; }
    }

    /// <summary>Height of the visible region: the clip height, or the screen's without clipping.</summary>
    public float height
    {
        get { return clipped ? mClipRange.w : Screen.height; }
    }

    internal override Rect localRect
    {
        get
        {
            float w = clipped ? mClipRange.z : Screen.width;
            float h = height;
            float x = clipped ? mClipRange.x : 0f;
            float y = clipped ? mClipRange.y : 0f;
            return new Rect(x - w * 0.5f, y - h * 0.5f, w, h);
        }
    }
}

/// <summary>One sprite of an atlas; only its name is kept.</summary>
[Serializable]
public class UISpriteData
{
    public string name = "Sprite";
}

/// <summary>A sprite atlas: the host fills the list of sprite names.</summary>
public class UIAtlas : MonoBehaviour
{
    [SerializeField] private List<UISpriteData> mSprites = new List<UISpriteData>();

    public List<UISpriteData> spriteList
    {
        get { return mSprites; }
        set { mSprites = value ?? new List<UISpriteData>(); }
    }

    /// <summary>The sprite with that name, or null.</summary>
    public UISpriteData GetSprite(string name)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }
        foreach (UISpriteData sprite in mSprites)
        {
            if (sprite != null && sprite.name == name)
            {
                return sprite;
            }
        }
        return null;
    }
}

/// <summary>Applies its alpha to the widget or panel on the same object each frame (normally driven by an Animation).</summary>
public class AnimatedAlpha : MonoBehaviour
{
    public float alpha = 1f;

    private UIWidget mWidget;
    private UIPanel mPanel;

    private void OnEnable()
    {
        mWidget = GetComponent<UIWidget>();
        mPanel = GetComponent<UIPanel>();
        LateUpdate();
    }

    private void LateUpdate()
    {
        if (mWidget != null)
        {
            mWidget.alpha = alpha;
        }
        if (mPanel != null)
        {
            mPanel.alpha = alpha;
        }
    }
}
