/*
 * Each frame, unless an animation is playing, sizes a UILabel from a reference area: its width
 * from the horizontal size and its maximum line count from the vertical size. The area is
 * panelContainer's clip region or the whole screen, else widgetContainer's scaled size, else the
 * camera's pixel rectangle rescaled to the UIRoot's active height, checked in that order. With
 * none available the label is left as is.
 */
using UnityEngine;

/// <summary>
/// Attach this script as a parent of a sprite or anchor to make the sprite fill the parent, no matter the scale or isze of the parent
/// </summary>

[ExecuteInEditMode]
public class TUUIStretchLabel : MonoBehaviour
{
	public enum Style
	{
		None,
		Horizontal,
		Vertical,
		Both,
	}
	
    public Camera		uiCamera;
	public UILabel      label;
    public UIWidget     widgetContainer;
    public UIPanel      panelContainer;
	public Style        style;
    public Vector2      relativeSize = Vector2.one;
    public Vector2      initialSize = Vector2.one;
    public Vector2      pixelOffset = Vector2.zero;
	
    private Transform   mTrans;
    private UIRoot      mRoot;
    private Animation   mAnim;
    private Rect        mRect;
	
	void Awake()
    {
        mAnim     = animation;
        mRect     = new Rect();
		// Cached because the line count below divides by this object's vertical scale.
		mTrans    = transform;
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
        // Retried each frame while missing, so the camera branch can use the root once one is
        // found.
        if (mRoot == null) mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
        if (mAnim != null && mAnim.isPlaying) return;
        
		if (style != Style.None)
        {
            float adjustment = 1.0f;

            if (panelContainer != null)
            {
                if (panelContainer.clipping == UIPanel.ClipMethod.None)
                {
                    mRect.xMin = -Screen.width * 0.5f;
                    mRect.yMin = -Screen.height * 0.5f;
                    mRect.xMax = -mRect.xMin;
                    mRect.yMax = -mRect.yMin;
                }
                else
                {
                    Vector4 baseVec = panelContainer.baseClipRegion;
                    // baseClipRegion holds centre and size, so the left edge is the centre x minus
                    // half the width.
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

                // Only mRect's width and height are used afterwards.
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
			
            if (adjustment != 1f && h > 1f)
            {
                // Runs only after the camera branch, where adjustment was set: h 1536 with
                // activeHeight 768 scales w and h by 0.5.
                float scale = mRoot.activeHeight / h;
                w *= scale;
                h *= scale;
            }
			
            if (style == Style.Both || style == Style.Horizontal)
            {
				// The cast truncates, so 0.5 * 1001 + 0 = 500.5 gives a width of 500.
				label.width = (int)(relativeSize.x * w + pixelOffset.x);
            }
			if (style == Style.Both || style == Style.Vertical)
			{
				// The target height is divided by this object's y scale and truncated, so (0.5 *
				// 400 + 0) / 20 gives 10 lines.
				label.maxLineCount = (int)((relativeSize.y * h + pixelOffset.y)/mTrans.localScale.y);
			}
        }
    }
}
