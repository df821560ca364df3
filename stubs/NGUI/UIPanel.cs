// Stand-in for the NGUI toolkit: UIPanel, which draws the widgets under it. Nothing is drawn; alpha,
// depth and the clipping region are kept, and the region is what anchors and scroll views measure.
using UnityEngine;

public class UIPanel : UIRect
{
    /// <summary>The clipping modes under the name some files give them; the values are UIDrawCall.Clipping's.</summary>
    public static class ClipMethod
    {
        public const UIDrawCall.Clipping None = UIDrawCall.Clipping.None;
    }

    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth = 0;
    [SerializeField] private UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;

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

    public UIDrawCall.Clipping clipping
    {
        get { return mClipping; }
        set { mClipping = value; }
    }

    /// <summary>The clipping rectangle: centre x, y and size z, w (before the scroll offset).</summary>
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    /// <summary>How far the content has been scrolled, which moves the clipping region with it.</summary>
    internal Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    /// <summary>The visible region in the panel's space: the clipping rectangle, or the whole screen (in UI pixels).</summary>
    public Vector4 finalClipRegion
    {
        get
        {
            if (mClipping != UIDrawCall.Clipping.None)
                return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
            Vector2 size = GetViewSize();
            return new Vector4(0f, 0f, size.x, size.y);
        }
    }

    public float width { get { return finalClipRegion.z; } }

    /// <summary>The screen's size in the UI's pixels (the root's height, the screen's aspect).</summary>
    internal Vector2 GetViewSize()
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(cachedGameObject);
        float h = root != null ? root.activeHeight : Screen.height;
        if (h <= 0f) h = 720f;
        float aspect = (Screen.width > 0 && Screen.height > 0) ? (float)Screen.width / Screen.height : 16f / 9f;
        return new Vector2(h * aspect, h);
    }

    internal override Vector3[] GetSides(Transform relativeTo)
    {
        Vector4 r = finalClipRegion;
        float x0 = r.x - 0.5f * r.z;
        float x1 = r.x + 0.5f * r.z;
        float y0 = r.y - 0.5f * r.w;
        float y1 = r.y + 0.5f * r.w;
        Transform t = cachedTransform;
        Vector3[] sides = new Vector3[]
        {
            t.TransformPoint(new Vector3(x0, r.y, 0f)),
            t.TransformPoint(new Vector3(r.x, y1, 0f)),
            t.TransformPoint(new Vector3(x1, r.y, 0f)),
            t.TransformPoint(new Vector3(r.x, y0, 0f)),
        };
        if (relativeTo != null)
            for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        return sides;
    }

    /// <summary>Rebuilds what the panel draws; the stand-in draws nothing.</summary>
    public void Refresh() { }
}
