/*
 * Scales a panel down so its widget bounds stay within a set percentage of the screen, and can
 * scale it up when the screen is smaller than a minimum resolution. Update runs Resize only when
 * the screen size changes, or every frame if onlyOnResize is off. The result goes to this
 * transform's local scale, or, when m_bUseWidgetDimensions is set, to this object's UIWidget size,
 * computed from the size saved in Awake.
 */
using UnityEngine;

public class TUUILimitScreenArea : MonoBehaviour
{
    public enum ScaleAxis
    {
        Width,
        Height,
        Both,
        BothKeepAspect
    }

    public Transform panel;

    public Vector2 maxAllowedScreenPercentage = new Vector2(100f, 100f);
    public Vector2 minScale = new Vector2(0.85f, 0.85f);
    public Vector2 maxScale = Vector2.one;
    public Vector2 minScreenResolution = Vector2.zero;

    public ScaleAxis scaleAxis = ScaleAxis.Both;

    public bool onlyOnResize = true;
    public bool m_bUseWidgetDimensions = false;

    /// <summary>
    /// This starts at zero, so the first Update always resizes unless the screen reports 0 by 0.
    /// </summary>
    protected Vector2 lastScreenSize;

    private int m_OriginalWidth;
    private int m_OriginalHeight;

    private void Awake()
    {
        UIWidget uIWidget = base.GetComponent<UIWidget>();
        if (uIWidget != null)
        {
            m_OriginalWidth = uIWidget.width;
            m_OriginalHeight = uIWidget.height;
        }
    }

    protected void Update()
    {
        Vector2 vector2 = new Vector2((float)Screen.width, (float)Screen.height);

        if (onlyOnResize && (lastScreenSize == vector2))
            return;

        lastScreenSize = vector2;

        if (panel != null)
            Resize(vector2);
    }

    /// <summary>
    /// All measurements are in pixels which requires a fair amount of conversion and comparisons.
    /// </summary>
    private void Resize(Vector2 screenDimensions)
    {
        Bounds panelBounds = NGUIMath.CalculateRelativeWidgetBounds(panel.transform);
        Vector2 minRes = Vector3.Max(screenDimensions, minScreenResolution);

        // The ratio from the actual screen size to the minimum resolution allowed at which this menu will look right.
        Vector2 screenToMinRes = Vector2.Max(new Vector2(minRes.x / screenDimensions.x, minRes.y / screenDimensions.y), Vector2.one);

        // panel extent from screenspace to NGUI's area
        Vector3 screenExtent = screenDimensions * UIRoot.GetPixelSizeAdjustment(this.gameObject);

        // An axis excluded by scaleAxis keeps a scale of 1.
        Vector3 newScale = Vector3.one;

        if(scaleAxis != ScaleAxis.Height)
        {
            // don't allow it to take up more than a certain percentage of the screen
            float widthScreenSize = 100.0f * panelBounds.size.x * screenToMinRes.x / screenExtent.x;
            if (widthScreenSize > maxAllowedScreenPercentage.x)
            {
                newScale.x = Mathf.Clamp(maxAllowedScreenPercentage.x / widthScreenSize, minScale.x, maxScale.x);
            }
            else
            {
                newScale.x = screenToMinRes.x;
            }
        }

        if(scaleAxis != ScaleAxis.Width)
        {
            float heightScreenSize = 100.0f * panelBounds.size.y * screenToMinRes.y / screenExtent.y;
            if (heightScreenSize > maxAllowedScreenPercentage.y)
            {
                newScale.y = maxAllowedScreenPercentage.y / (100.0f * panelBounds.size.y / screenExtent.y);
            }
            else
            {
                newScale.y = screenToMinRes.y;
            }
            // Height is clamped in both branches, so here the minimum-resolution ratio is also
            // capped by maxScale.y.
            newScale.y = Mathf.Clamp(newScale.y, minScale.y, maxScale.y);
        }

        if (scaleAxis == ScaleAxis.BothKeepAspect)
        {
            // Uniform scale: the smaller of the two axes, but never below either minimum scale.
            float fArs = Mathf.Max(new float[]{ Mathf.Min(newScale.x, newScale.y), minScale.x, minScale.y });
            newScale.x = fArs;
            newScale.y = fArs;
        }

        if (m_bUseWidgetDimensions)
        {
            UIWidget uiWidget = this.GetComponent<UIWidget>();
            if(uiWidget != null)
            {
                // Uses the size captured in Awake, which stays 0 if no widget was present then.
                uiWidget.width = Mathf.FloorToInt(m_OriginalWidth * newScale.x);
                uiWidget.height = Mathf.FloorToInt(m_OriginalHeight * newScale.y);
            }
        }
        else
        {
            transform.localScale = newScale;
        }
    }
}
