/*
 * Each frame, unless an animation is playing, resizes this object's BoxCollider to a fraction of a
 * reference area plus a fixed offset. The area is panelContainer's clip region, or the whole
 * screen if that panel does not clip. Without a panel it is widgetContainer's scaled size, and
 * without either it is the camera's pixel rectangle rescaled to the UIRoot's active height. With
 * none available nothing changes.
 */
using UnityEngine;

/// <summary>
/// Attach this script as a parent of a sprite or anchor to make the sprite fill the parent, no matter the scale or isze of the parent
/// </summary>

[ExecuteInEditMode]
public class TUUIStretchCollider : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}

    public Camera		uiCamera;
    public UIWidget     widgetContainer;
    public UIPanel      panelContainer;
	public Style        style;
    public Vector2      relativeSize = Vector2.one;
    public Vector2      initialSize  = Vector2.one;
    public Vector2      pixelOffset  = Vector2.zero;

    private UIRoot      mRoot;
    private Animation   mAnim;
    private Rect        mRect;
	private BoxCollider mCollider;

	void Awake()
    {
        mAnim     = animation;
        mRect     = new Rect();
		// Requires a BoxCollider on this object, because the explicit cast throws for any other
		// collider type.
		mCollider = (BoxCollider)collider;
    }

	void Start()
    {
        if (uiCamera == null)
		{
            uiCamera = NGUITools.FindCameraForLayer(gameObject.layer);
		}
        mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
    }

    void Update()
    {
        if (mRoot == null) mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        if (mAnim != null && mAnim.isPlaying) return;
        
		if (style != Style.None)
        {
            float adjustment = 1.0f;

            if (panelContainer != null)
            {
                if (panelContainer.clipping == UIPanel.ClipMethod.None)
                {
                    // An unclipped panel stands for the whole screen centred on the origin, so
                    // 1280x720 gives x from -640 to 640.
                    mRect.xMin = -Screen.width * 0.5f;
                    mRect.yMin = -Screen.height * 0.5f;
                    mRect.xMax = -mRect.xMin;
                    mRect.yMax = -mRect.yMin;
                }
                else
                {
                    Vector4 baseVec = panelContainer.baseClipRegion;
                    mRect.x      = baseVec.x - baseVec.z * 0.5f;
                    mRect.y      = baseVec.y - baseVec.w * 0.5f;
                    mRect.width  = baseVec.z;
                    mRect.height = baseVec.w;
                }
            }
            else if (widgetContainer != null)
            {
                Transform t = widgetContainer.cachedTransform;
                Vector3 s = t.localScale;
                Vector3 p = t.localPosition;
                Vector3 size = new Vector3(widgetContainer.width, widgetContainer.height);
                Vector3 sizePivot = widgetContainer.pivotOffset;
                sizePivot.y--;
                sizePivot.x *= widgetContainer.width * s.x;
                sizePivot.y *= widgetContainer.height * s.y;

                // Only the width and height of mRect are read below; this position does not affect
                // the collider size.
                mRect.x      = p.x + sizePivot.x;
                mRect.y      = p.y + sizePivot.y;
                mRect.width  = size.x * s.x;
                mRect.height = size.y * s.y;
            }
            else if (uiCamera != null)
            {
                mRect = uiCamera.pixelRect;
                if (mRoot != null) adjustment = mRoot.pixelSizeAdjustment;
            }
            else return;

            float w = mRect.width;
            float h = mRect.height;

            // adjustment changes only in the camera branch, so only camera rectangles are
            // rescaled. A 1536-pixel-high view with activeHeight 768 halves both w and h.
            if (adjustment != 1f && h > 1f)
            {
                float scale = mRoot.activeHeight / h;
                w *= scale;
                h *= scale;
            }

			Vector3 s1 = mCollider.size;
			if (style == Style.Both || style == Style.Horizontal)
			{
				// With w 1024, relativeSize.x 0.5 and pixelOffset.x 10 the collider width becomes
				// 522; z keeps its current value.
				s1.x = relativeSize.x * w + pixelOffset.x;
			}
			if (style == Style.Both || style == Style.Vertical)
			{
                s1.y = relativeSize.y * h + pixelOffset.y;
			}
            // Writes only on change, so an unchanged size leaves the collider untouched.
            if (mCollider.size != s1)
            {
				mCollider.size = s1;
            }
        }
    }
}
