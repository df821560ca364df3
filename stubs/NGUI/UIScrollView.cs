// Stand-in for the NGUI toolkit: UIScrollView (a clipped panel whose content is moved by dragging,
// scrolling or by amount), UIDragScrollView (forwards drags and scrolls of an item to its view) and
// SpringPanel (moves a panel to a position over a few frames). The moves are real: the panel's
// transform and clip offset change so the content slides under the clipping region.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
    }

    public Movement movement = Movement.Horizontal;
    private const float scrollWheelFactor = 0.25f;
    public UIProgressBar horizontalScrollBar;
    public UIProgressBar verticalScrollBar;

    private UIPanel mPanel;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null) mPanel = GetComponent<UIPanel>();
            return mPanel;
        }
    }

    /// <summary>The content's bounds in the panel's space.</summary>
    public Bounds bounds
    {
        get { return NGUIMath.CalculateRelativeWidgetBounds(transform); }
    }

    private bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
    private bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

    /// <summary>The range the view's centre can take over the content: (left, right) and (top, bottom).</summary>
    private void GetRange(out Vector2 horizontal, out Vector2 vertical)
    {
        Bounds b = bounds;
        Vector4 clip = panel.finalClipRegion;
        Vector2 soft = panel.clipping == UIDrawCall.Clipping.SoftClip ? panel.clipSoftness : Vector2.zero;
        float hx = clip.z * 0.5f - soft.x;
        float hy = clip.w * 0.5f - soft.y;
        float left = b.min.x + hx;
        float right = b.max.x - hx;
        float bottom = b.min.y + hy;
        float top = b.max.y - hy;
        // Content smaller than the view stays at the view's start.
        if (right < left) right = left;
        if (top < bottom) bottom = top;
        horizontal = new Vector2(left, right);
        vertical = new Vector2(top, bottom);
    }

    /// <summary>Moves the content by the given amount (panel space).</summary>
    private void MoveRelative(Vector3 relative)
    {
        transform.localPosition = transform.localPosition + relative;
        Vector2 co = panel.clipOffset;
        co.x -= relative.x;
        co.y -= relative.y;
        panel.clipOffset = co;
    }

    /// <summary>Shows the part of the content at x (0 left .. 1 right) and y (0 top .. 1 bottom).</summary>
    public void SetDragAmount(float x, float y, bool updateScrollbars)
    {
        UIPanel p = panel;
        if (p == null) return;
        Vector2 h, v;
        GetRange(out h, out v);
        Vector4 clip = p.finalClipRegion;
        float ox = canMoveHorizontally ? Mathf.Lerp(h.x, h.y, x) : clip.x;
        float oy = canMoveVertically ? Mathf.Lerp(v.x, v.y, y) : clip.y;
        MoveRelative(new Vector3(clip.x - ox, clip.y - oy, 0f));
        if (updateScrollbars) UpdateScrollbars(false);
    }

    /// <summary>Where the view is over the content: x 0 left .. 1 right, y 0 top .. 1 bottom.</summary>
    private Vector2 GetDragAmount()
    {
        Vector2 h, v;
        GetRange(out h, out v);
        Vector4 clip = panel.finalClipRegion;
        float x = h.y > h.x ? (clip.x - h.x) / (h.y - h.x) : 0f;
        float y = v.x > v.y ? (v.x - clip.y) / (v.x - v.y) : 0f;
        return new Vector2(x, y);
    }

    /// <summary>Back to the start of the content.</summary>
    public void ResetPosition()
    {
        if (panel == null) return;
        SetDragAmount(0f, 0f, false);
        SetDragAmount(0f, 0f, true);
    }

    /// <summary>Sets the scroll bars from where the view is.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
        if (panel == null) return;
        Vector2 amount = GetDragAmount();
        if (horizontalScrollBar != null) horizontalScrollBar.value = Mathf.Clamp01(amount.x);
        if (verticalScrollBar != null) verticalScrollBar.value = Mathf.Clamp01(amount.y);
    }

    /// <summary>Moves the view to where its scroll bars say, after the content changed.</summary>
    public void UpdatePosition()
    {
        if (panel == null) return;
        Vector2 amount = GetDragAmount();
        float x = horizontalScrollBar != null ? horizontalScrollBar.value : amount.x;
        float y = verticalScrollBar != null ? verticalScrollBar.value : amount.y;
        SetDragAmount(x, y, false);
    }

    /// <summary>Keeps the view over the content.</summary>
    private void RestrictWithinBounds()
    {
        Vector2 amount = GetDragAmount();
        SetDragAmount(Mathf.Clamp01(amount.x), Mathf.Clamp01(amount.y), true);
    }

    /// <summary>Moves the content for a turn of the mouse wheel.</summary>
    public void Scroll(float delta)
    {
        if (!enabled || !NGUITools.GetActive(gameObject) || panel == null) return;
        Vector4 clip = panel.finalClipRegion;
        float step = delta * scrollWheelFactor;
        if (canMoveVertically) MoveRelative(new Vector3(0f, -step * clip.w, 0f));
        else if (canMoveHorizontally) MoveRelative(new Vector3(step * clip.z, 0f, 0f));
        RestrictWithinBounds();
    }

    /// <summary>Moves the content with a drag (in panel pixels).</summary>
    internal void Drag(Vector2 delta)
    {
        if (!enabled || panel == null) return;
        MoveRelative(new Vector3(canMoveHorizontally ? delta.x : 0f, canMoveVertically ? delta.y : 0f, 0f));
        RestrictWithinBounds();
    }
}

public class UIDragScrollView : MonoBehaviour
{
    public UIScrollView scrollView;

    private UIScrollView view
    {
        get
        {
            if (scrollView == null) scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
            return scrollView;
        }
    }

    protected virtual void OnPress(bool pressed) { }

    protected virtual void OnDrag(Vector2 delta)
    {
        if (view != null && NGUITools.GetActive(this)) view.Drag(delta);
    }

    protected virtual void OnScroll(float delta)
    {
        if (view != null && NGUITools.GetActive(this)) view.Scroll(delta);
    }
}

public class SpringPanel : MonoBehaviour
{
    private Vector3 target = Vector3.zero;
    private float strength = 10f;

    private UIPanel mPanel;

    /// <summary>Starts moving the panel on go towards pos (local position).</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Update()
    {
        if (mPanel == null) mPanel = GetComponent<UIPanel>();
        Transform t = transform;
        Vector3 before = t.localPosition;
        float f = 1f - Mathf.Exp(-strength * Time.deltaTime);
        Vector3 after = Vector3.Lerp(before, target, f);
        bool done = (after - target).sqrMagnitude < 0.01f;
        if (done) after = target;
        t.localPosition = after;
        if (mPanel != null)
        {
            Vector3 moved = after - before;
            Vector2 co = mPanel.clipOffset;
            co.x -= moved.x;
            co.y -= moved.y;
            mPanel.clipOffset = co;
        }
        if (done) enabled = false;
    }
}
