// Stand-in for the NGUI toolkit: UIRect, the base of widgets and panels: cached transform, alpha and
// the four anchors that place a rectangle relative to a target.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public enum AnchorUpdate
    {
        OnEnable,
        OnUpdate,
        OnStart,
    }

    /// <summary>One side's anchor: a target, a relative position between the target's two sides and a pixel offset.</summary>
    public class AnchorPoint
    {
        public Transform target;
        public float relative;
        public int absolute;

        internal AnchorPoint() { }
        internal AnchorPoint(float relative) { this.relative = relative; }

        /// <summary>Keeps the side at localPos (in parent's space) by working out the pixel offset from the target.</summary>
        public void SetHorizontal(Transform parent, float localPos)
        {
            if (target == null) return;
            float targetPos = TargetSide(parent, true);
            absolute = Mathf.FloorToInt(localPos - targetPos + 0.5f);
        }

        private float TargetSide(Transform parent, bool horizontal)
        {
            UIRect rect = target.GetComponent<UIRect>();
            if (rect != null)
            {
                Vector3[] sides = rect.GetSides(parent);
                return horizontal ? Mathf.Lerp(sides[0].x, sides[2].x, relative) : Mathf.Lerp(sides[3].y, sides[1].y, relative);
            }
            Vector3 pos = target.position;
            if (parent != null) pos = parent.InverseTransformPoint(pos);
            return horizontal ? pos.x : pos.y;
        }

        /// <summary>The anchored side's position in the parent's space of the anchored rectangle.</summary>
        internal float Resolve(Transform parent, bool horizontal)
        {
            return TargetSide(parent, horizontal) + absolute;
        }
    }

    public AnchorPoint leftAnchor = new AnchorPoint();
    public AnchorPoint rightAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint();
    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorUpdate updateAnchors = AnchorUpdate.OnUpdate;

    private GameObject mGo;
    private Transform mTrans;
    private bool mAnchorsStarted;

    public GameObject cachedGameObject
    {
        get { if (mGo == null) mGo = gameObject; return mGo; }
    }

    public Transform cachedTransform
    {
        get { if (mTrans == null) mTrans = transform; return mTrans; }
    }

    public abstract float alpha { get; set; }

    public bool isAnchored
    {
        get { return leftAnchor.target || rightAnchor.target || topAnchor.target || bottomAnchor.target; }
    }

    /// <summary>The middle of the left, top, right and bottom sides, in relativeTo's space (world when null).</summary>
    internal virtual Vector3[] GetSides(Transform relativeTo)
    {
        Vector3 p = cachedTransform.position;
        Vector3[] sides = new Vector3[] { p, p, p, p };
        if (relativeTo != null)
            for (int i = 0; i < 4; ++i) sides[i] = relativeTo.InverseTransformPoint(sides[i]);
        return sides;
    }

    /// <summary>Recalculates the anchored position and size now.</summary>
    public void UpdateAnchors()
    {
        if (isAnchored) OnAnchor();
    }

    /// <summary>Picks up changed anchor targets; the next update places the rectangle again.</summary>
    public void ResetAnchors()
    {
        mAnchorsStarted = false;
    }

    private protected virtual void OnAnchor() { }

    protected virtual void OnUpdate() { }

    private void OnEnable()
    {
        mAnchorsStarted = false;
    }

    public void Update()
    {
        if (!mAnchorsStarted)
        {
            mAnchorsStarted = true;
            UpdateAnchors();
        }
        else if (updateAnchors == AnchorUpdate.OnUpdate)
        {
            UpdateAnchors();
        }
        OnUpdate();
    }
}
