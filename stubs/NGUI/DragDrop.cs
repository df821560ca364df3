// Stand-in for the NGUI toolkit's drag-and-drop example scripts: DragDropRoot (the object dragged
// items are moved under) and DragDropItem (an item that follows drags and is dropped on release).
using UnityEngine;

public class DragDropRoot : MonoBehaviour
{
    public static Transform root;

    private void Awake()
    {
        root = transform;
    }

    private void OnDestroy()
    {
        if (root == transform) root = null;
    }
}

public class DragDropItem : MonoBehaviour
{
    /// <summary>The transform being dragged.</summary>
    protected Transform mTrans;
    /// <summary>Where the dragged transform came from.</summary>
    protected Transform mParent;
    protected bool mIsDragging = false;

    /// <summary>Ends a drag: the dragged transform goes back under the parent it came from.</summary>
    protected virtual void Drop()
    {
        if (mTrans != null && mParent != null) mTrans.parent = mParent;
    }

    private void OnDrag(Vector2 delta)
    {
        if (!enabled || UICamera.currentTouchID <= -2) return;
        if (mTrans == null) mTrans = transform;
        if (!mIsDragging)
        {
            mIsDragging = true;
            mParent = mTrans.parent;
            if (DragDropRoot.root != null) mTrans.parent = DragDropRoot.root;
        }
        mTrans.localPosition = mTrans.localPosition + new Vector3(delta.x, delta.y, 0f);
    }

    private void OnPress(bool isPressed)
    {
        if (!enabled || isPressed || !mIsDragging) return;
        mIsDragging = false;
        Drop();
    }
}
