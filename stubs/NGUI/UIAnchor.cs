// Stand-in for the NGUI toolkit: UIAnchor, which keeps an object at a side or corner of a container
// widget or panel (or of the UI camera's view), moved by a relative and a pixel offset.
using UnityEngine;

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

    public Camera uiCamera;
    public GameObject container;
    public Side side = Side.Center;
    public bool runOnlyOnce = true;
    /// <summary>Offset in fractions of the container's (or view's) size.</summary>
    public Vector2 relativeOffset = Vector2.zero;
    /// <summary>Offset in pixels.</summary>
    public Vector2 pixelOffset = Vector2.zero;

    private static Vector2 SideFraction(Side side)
    {
        float x = 0.5f, y = 0.5f;
        if (side == Side.BottomLeft || side == Side.Left || side == Side.TopLeft) x = 0f;
        else if (side == Side.BottomRight || side == Side.Right || side == Side.TopRight) x = 1f;
        if (side == Side.BottomLeft || side == Side.Bottom || side == Side.BottomRight) y = 0f;
        else if (side == Side.TopLeft || side == Side.Top || side == Side.TopRight) y = 1f;
        return new Vector2(x, y);
    }

    private void Update()
    {
        Transform t = transform;
        Vector2 f = SideFraction(side) + relativeOffset;
        Vector3 world;
        UIRect rect = container != null ? container.GetComponent<UIRect>() : null;
        if (rect != null)
        {
            Vector3[] sides = rect.GetSides(null);
            world = new Vector3(
                Mathf.LerpUnclamped(sides[0].x, sides[2].x, f.x),
                Mathf.LerpUnclamped(sides[3].y, sides[1].y, f.y),
                t.position.z);
        }
        else
        {
            Camera cam = uiCamera != null ? uiCamera : NGUITools.FindCameraForLayer(gameObject.layer);
            if (cam == null) return;
            world = cam.ViewportToWorldPoint(new Vector3(f.x, f.y, 0f));
            world.z = t.position.z;
        }
        Vector3 local = t.parent != null ? t.parent.InverseTransformPoint(world) : world;
        local.x = Mathf.Round(local.x + pixelOffset.x);
        local.y = Mathf.Round(local.y + pixelOffset.y);
        local.z = t.localPosition.z;
        if (t.localPosition != local) t.localPosition = local;
        if (runOnlyOnce && Application.isPlaying) enabled = false;
    }
}
