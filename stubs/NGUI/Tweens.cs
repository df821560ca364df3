// Stand-in for the NGUI toolkit: the tweens (TweenAlpha, TweenColor, TweenPosition, TweenRotation,
// TweenScale, TweenTransform, TweenWidth). Each lerps its value from `from` to `to` by the factor
// UITweener gives it and writes it to the widget, transform, material or light it drives.
using UnityEngine;

public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private bool mCached;
    private UIRect mRect;

    private void Cache()
    {
        mCached = true;
        mRect = GetComponent<UIRect>();
        if (mRect == null) mRect = GetComponentInChildren<UIRect>();
    }

    public float value
    {
        get
        {
            if (!mCached) Cache();
            return mRect != null ? mRect.alpha : 1f;
        }
        set
        {
            if (!mCached) Cache();
            if (mRect != null) mRect.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.Lerp(from, to, factor);
    }

    /// <summary>Fades the object's widget (or panel) from its alpha now to alpha.</summary>
    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.SnapIfInstant();
        return comp;
    }
}

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    private bool mCached;
    private UIWidget mWidget;
    protected Material mMat;
    protected Light mLight;

    private void Cache()
    {
        mCached = true;
        mWidget = GetComponent<UIWidget>();
        if (mWidget != null) return;
        Renderer ren = GetComponent<Renderer>();
        if (ren != null) mMat = ren.material;
        mLight = GetComponent<Light>();
        if (mMat == null && mLight == null) mWidget = GetComponentInChildren<UIWidget>();
    }

    /// <summary>The colour of the widget, material or light the tween drives.</summary>
    [System.Obsolete("Use 'value' instead", false)]
    public virtual Color color
    {
        get
        {
            if (!mCached) Cache();
            if (mWidget != null) return mWidget.color;
            if (mMat != null) return mMat.color;
            if (mLight != null) return mLight.color;
            return Color.black;
        }
        set
        {
            if (!mCached) Cache();
            if (mWidget != null) mWidget.color = value;
            if (mMat != null) mMat.color = value;
            if (mLight != null)
            {
                mLight.color = value;
                mLight.enabled = (value.r + value.g + value.b) > 0.01f;
            }
        }
    }

    public Color value
    {
        get { return color; }
        set { color = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Color.Lerp(from, to, factor);
    }

    public static TweenColor Begin(GameObject go, float duration, Color color)
    {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        comp.SnapIfInstant();
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace = false;

    protected Transform mTrans;

    private Transform cachedTransform
    {
        get
        {
            if (mTrans == null) mTrans = transform;
            return mTrans;
        }
    }

    private Vector3 value
    {
        get { return worldSpace ? cachedTransform.position : cachedTransform.localPosition; }
        // This stub always writes the transform; NGUI's TweenPosition moves an anchored UIRect
        // through NGUIMath.MoveRect instead, unless worldSpace is set.
        set
        {
            if (worldSpace) cachedTransform.position = value;
            else cachedTransform.localPosition = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = from * (1f - factor) + to * factor;
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        comp.SnapIfInstant();
        return comp;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    private Quaternion value
    {
        get { return transform.localRotation; }
        set { transform.localRotation = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Quaternion.Euler(new Vector3(
            Mathf.Lerp(from.x, to.x, factor),
            Mathf.Lerp(from.y, to.y, factor),
            Mathf.Lerp(from.z, to.z, factor)));
    }

}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    private Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        // Only the scale is written here; NGUI's TweenScale can also mark a parent UITable for
        // repositioning when its updateTable flag is set.
        value = from * (1f - factor) + to * factor;
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        comp.SnapIfInstant();
        return comp;
    }
}

/// <summary>Moves, turns and scales the object from one transform's pose to another's (from its own pose
/// when `from` is not set).</summary>
public class TweenTransform : UITweener
{
    public Transform from;
    public Transform to;

    private Transform mTrans;
    private bool mHaveStart;
    private Vector3 mPos;
    private Quaternion mRot;
    private Vector3 mScale;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (to == null) return;
        if (mTrans == null) mTrans = transform;
        if (from == null && !mHaveStart)
        {
            mHaveStart = true;
            mPos = mTrans.position;
            mRot = mTrans.rotation;
            mScale = mTrans.localScale;
        }
        Vector3 pos = from != null ? from.position : mPos;
        Quaternion rot = from != null ? from.rotation : mRot;
        Vector3 scale = from != null ? from.localScale : mScale;
        mTrans.position = pos * (1f - factor) + to.position * factor;
        mTrans.rotation = Quaternion.Slerp(rot, to.rotation, factor);
        mTrans.localScale = scale * (1f - factor) + to.localScale * factor;
    }
}

public class TweenWidth : UITweener
{
    public int from = 100;
    public int to = 100;

    private UIWidget mWidget;

    private UIWidget cachedWidget
    {
        get
        {
            if (mWidget == null) mWidget = GetComponent<UIWidget>();
            return mWidget;
        }
    }

    private int value
    {
        get { return cachedWidget != null ? cachedWidget.width : 0; }
        set { if (cachedWidget != null) cachedWidget.width = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }
}
