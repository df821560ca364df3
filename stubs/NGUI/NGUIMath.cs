// Stand-in for the NGUI toolkit: NGUIMath, the bounds of the widgets under a transform (from their
// corners, in world space or relative to the transform).
using UnityEngine;

public static class NGUIMath
{
    internal static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }

    /// <summary>World-space bounds of the active widgets under trans (an empty box at trans when there are none).</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans)
    {
        return CalculateAbsoluteWidgetBounds(trans, null);
    }

    /// <summary>As above, leaving out the widgets under any of the ignored transforms.</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform trans, Transform[] ignore)
    {
        if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        bool any = false;
        Bounds b = new Bounds(trans.position, Vector3.zero);
        for (int i = 0; i < widgets.Length; ++i)
        {
            UIWidget w = widgets[i];
            if (!w.enabled || IsUnder(w.cachedTransform, ignore)) continue;
            Vector3[] corners = w.worldCorners;
            for (int j = 0; j < 4; ++j)
            {
                if (!any)
                {
                    b = new Bounds(corners[j], Vector3.zero);
                    any = true;
                }
                else b.Encapsulate(corners[j]);
            }
        }
        return b;
    }

    /// <summary>Bounds of the active widgets under trans, in trans' own space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        if (trans == null) return new Bounds(Vector3.zero, Vector3.zero);
        UIWidget[] widgets = trans.GetComponentsInChildren<UIWidget>();
        bool any = false;
        Bounds b = new Bounds(Vector3.zero, Vector3.zero);
        for (int i = 0; i < widgets.Length; ++i)
        {
            UIWidget w = widgets[i];
            if (!w.enabled) continue;
            Vector3[] corners = w.worldCorners;
            for (int j = 0; j < 4; ++j)
            {
                Vector3 p = trans.InverseTransformPoint(corners[j]);
                if (!any)
                {
                    b = new Bounds(p, Vector3.zero);
                    any = true;
                }
                else b.Encapsulate(p);
            }
        }
        return b;
    }

    private static bool IsUnder(Transform t, Transform[] ignore)
    {
        if (ignore == null) return false;
        for (Transform p = t; p != null; p = p.parent)
            for (int i = 0; i < ignore.Length; ++i)
                if (ignore[i] == p) return true;
        return false;
    }
}
