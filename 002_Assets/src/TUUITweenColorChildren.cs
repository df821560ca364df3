/*
 * Color tween that tints a light, the renderer's material and every UIWidget on this object and
 * its children, all cached once in Awake.
 */
using UnityEngine;

public class TUUITweenColorChildren : TweenColor
{
    UIWidget[] mWidgets;

    [System.ObsoleteAttribute("Use 'value' instead", false)]
    public override Color color
    {
        get
        {
            // Reading prefers the light, then the material, then the first widget, and falls back
            // to black.
            if (mLight != null)
            {
                return mLight.color;
            }
            if (mMat != null)
            {
                return mMat.color;
            }
            if (mWidgets != null && mWidgets.Length > 0)
            {
                return mWidgets[0].color;
            }
            return Color.black;
        }
        set
        {
            if (mMat != null)
            {
                mMat.color = value;
            }
            if (mLight != null)
            {
                mLight.color = value;
                // The light turns off when r+g+b is 0.01 or less, for example at pure black.
                mLight.enabled = (value.r + value.g + value.b) > 0.01f;
            }
            if (mWidgets != null && mWidgets.Length > 0)
            {
                foreach (UIWidget widget in mWidgets)
                {
                    widget.color = value;
                }
            }
        }
    }

    void Awake()
    {
        // This includes widgets on this object itself; widgets added as children after Awake are
        // not tinted.
        mWidgets = this.GetComponentsInChildren<UIWidget>();

        // Cache the components
        Renderer ren = renderer;
        if (ren != null)
        {
            mMat = ren.material;
        }

        mLight = light;
    }
}
