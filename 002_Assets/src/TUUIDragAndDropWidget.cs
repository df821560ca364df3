/*
 * Lets a UI widget be dragged by moving a copy of dragPrefab, or of the widget itself when none is
 * set, under the drag-drop root. The first OnDrag call makes the copy, later calls move it to
 * follow the mouse, and Drop destroys it.
 */
using Logging;
using UnityEngine;

public class TUUIDragAndDropWidget : DragDropItem
{
    public GameObject dragPrefab;

    private void Awake()
    {
        // With no prefab assigned, the widget's own game object is what gets copied.
        dragPrefab = (dragPrefab ? dragPrefab : gameObject);
    }

    private void OnDrag(Vector2 delta)
    {
        // Touch IDs of -2 and below never start or move a drag.
        if (!base.enabled || UICamera.currentTouchID <= -2)
        {
            return;
        }
        if (!mIsDragging)
        {
            mIsDragging = true;
            if ((bool)mTrans)
            {
                // Destroys a copy left over from an earlier drag before making a new one.
                Object.Destroy(mTrans.gameObject);
            }
            mTrans = (Object.Instantiate(dragPrefab) as GameObject).transform;
            mParent = dragPrefab.transform.parent;
            mTrans.parent = DragDropRoot.root;
            mTrans.position = dragPrefab.transform.position;
            Vector3 localPosition = mTrans.localPosition;
            // Z is set to zero so the copy lies in the root's plane; each move below sets it to
            // zero again.
            localPosition.z = 0f;
            mTrans.localPosition = localPosition;
            mTrans.localScale = dragPrefab.transform.localScale;
            NGUITools.MarkParentAsChanged(dragPrefab);
            return;
        }
        // The copy follows Input.mousePosition, not the current touch position.
        Vector3 position = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);
        Vector3 localPosition2 = mTrans.parent.InverseTransformPoint(position);
        localPosition2.z = 0f;
        mTrans.localPosition = localPosition2;
    }

    protected override void Drop()
    {
        Logging.Logger.Info(UILog.INTERNAL, new object[1] { "OnDrop" });
        if ((bool)mTrans)
        {
            Object.Destroy(mTrans.gameObject);
            mTrans = null;
        }
    }
}
