// Stand-in for the NGUI toolkit: UIWidget, a coloured rectangle of a given size and pivot. Nothing
// is drawn; colour, size, depth, pivot and anchoring are kept and computed.
using UnityEngine;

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

    [SerializeField] private Color mColor = Color.white;
    [SerializeField] private Pivot mPivot = Pivot.Center;
    [SerializeField] private protected int mWidth = 100;
    [SerializeField] private protected int mHeight = 100;
    [SerializeField] private int mDepth = 0;

    /// <summary>Set when the widget's look changed; cleared after the widget's update.</summary>
    protected bool mChanged = true;

    private UIPanel mPanel;

    public Color color
    {
        get { return mColor; }
        set
        {
            if (mColor != value)
            {
                mColor = value;
                mChanged = true;
            }
        }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set
        {
            if (mColor.a != value)
            {
                mColor.a = value;
                mChanged = true;
            }
        }
    }

    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value) return;
            // The corners stay where they are: the transform moves to the new pivot point.
            Vector3 before = cachedTransform.TransformPoint(localCorners[0]);
            mPivot = value;
            Vector3 after = cachedTransform.TransformPoint(localCorners[0]);
            cachedTransform.position = cachedTransform.position + (before - after);
            mChanged = true;
        }
    }

    public int depth
    {
        get { return mDepth; }
        set
        {
            // Unlike NGUI, whose depth setter takes the widget out of its panel and adds it back
            // so the panel re-sorts its widgets, this stub only stores the depth and marks the
            // widget changed.
            if (mDepth != value)
            {
                mDepth = value;
                mChanged = true;
            }
        }
    }

    private const int minWidth = 2;
    private const int minHeight = 2;

    public int width
    {
        get { return mWidth; }
        set
        {
            int w = Mathf.Max(value, minWidth);
            if (mWidth != w)
            {
                mWidth = w;
                mChanged = true;
            }
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            int h = Mathf.Max(value, minHeight);
            if (mHeight != h)
            {
                mHeight = h;
                mChanged = true;
            }
        }
    }

    public virtual Texture mainTexture { get; set; }
    public virtual Material material { get; set; }

    /// <summary>The panel that would draw this widget: the nearest one among the parents.</summary>
    internal UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(cachedGameObject);
            return mPanel;
        }
        set { mPanel = value; }
    }

    /// <summary>Where the pivot sits inside the rectangle: (0,0) bottom-left to (1,1) top-right.</summary>
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

    /// <summary>Bottom-left, top-left, top-right and bottom-right corners in local space.</summary>
    public virtual Vector3[] localCorners
    {
        get
        {
            Vector2 po = pivotOffset;
            float x0 = -po.x * mWidth;
            float y0 = -po.y * mHeight;
            float x1 = x0 + mWidth;
            float y1 = y0 + mHeight;
            return new Vector3[]
            {
                new Vector3(x0, y0, 0f),
                new Vector3(x0, y1, 0f),
                new Vector3(x1, y1, 0f),
                new Vector3(x1, y0, 0f),
            };
        }
    }

    public virtual Vector3[] worldCorners
    {
        get
        {
            Vector3[] c = localCorners;
            Transform t = cachedTransform;
            for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
            return c;
        }
    }

    internal override Vector3[] GetSides(Transform relativeTo)
    {
        Vector3[] c = worldCorners;
        Vector3[] sides = new Vector3[]
        {
            Vector3.Lerp(c[0], c[1], 0.5f),
            Vector3.Lerp(c[1], c[2], 0.5f),
            Vector3.Lerp(c[2], c[3], 0.5f),
            Vector3.Lerp(c[3], c[0], 0.5f),
        };
        if (relativeTo != null)
            for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        return sides;
    }

    public void SetDimensions(int w, int h)
    {
        width = w;
        height = h;
    }

    public virtual void MarkAsChanged()
    {
        mChanged = true;
    }

    /// <summary>Snaps the widget to whole pixels.</summary>
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = cachedTransform.localPosition;
        pos.x = Mathf.Round(pos.x);
        pos.y = Mathf.Round(pos.y);
        pos.z = Mathf.Round(pos.z);
        cachedTransform.localPosition = pos;
    }

    /// <summary>Places the widget's sides where its anchors put them, in the parent's space.</summary>
    private protected override void OnAnchor()
    {
        Transform t = cachedTransform;
        Transform parent = t.parent;
        Vector3 pos = t.localPosition;
        Vector2 po = pivotOffset;

        float lt = pos.x - po.x * mWidth;
        float rt = lt + mWidth;
        float bt = pos.y - po.y * mHeight;
        float tt = bt + mHeight;

        if (leftAnchor.target) lt = leftAnchor.Resolve(parent, true);
        if (rightAnchor.target) rt = rightAnchor.Resolve(parent, true);
        if (bottomAnchor.target) bt = bottomAnchor.Resolve(parent, false);
        if (topAnchor.target) tt = topAnchor.Resolve(parent, false);

        int w = Mathf.Max(Mathf.FloorToInt(rt - lt + 0.5f), minWidth);
        int h = Mathf.Max(Mathf.FloorToInt(tt - bt + 0.5f), minHeight);
        pos.x = lt + po.x * w;
        pos.y = bt + po.y * h;
        if (t.localPosition != pos) t.localPosition = pos;
        width = w;
        height = h;
    }

    protected override void OnUpdate()
    {
        mChanged = false;
    }
}
