// Stand-in for the HighlightingSystem package: the per-object highlighter (constant highlight on/off and
// its colour) and the camera effect that renders highlights. Nothing is drawn; the effect hands out
// temporary render textures while some object is highlighted, and releases them.
using System.Collections.Generic;
using UnityEngine;

public class HighlightableObject : MonoBehaviour
{
    private static readonly List<HighlightableObject> all = new List<HighlightableObject>();

    public bool constantlyOn { get; private set; }

    public Color constantColor { get; private set; } = Color.yellow;

    private void OnEnable()
    {
        all.Add(this);
    }

    private void OnDisable()
    {
        all.Remove(this);
    }

    public void ConstantOn()
    {
        constantlyOn = true;
    }

    public void ConstantOn(Color color)
    {
        constantColor = color;
        constantlyOn = true;
    }

    public void ConstantOff()
    {
        constantlyOn = false;
    }

    public void ConstantParams(Color color)
    {
        constantColor = color;
    }

    /// <summary>Picks up renderers and materials changed since the highlighter started (none are drawn here).</summary>
    public void ReinitMaterials()
    {
    }

    internal static bool AnyHighlighted()
    {
        foreach (HighlightableObject h in all)
        {
            if (h.constantlyOn && h.isActiveAndEnabled)
            {
                return true;
            }
        }
        return false;
    }
}

public class HighlightingEffect : MonoBehaviour
{
    private RenderTexture highlightTex;
    private RenderTexture blurTex;

    /// <summary>True when some object is highlighted; the highlight texture is then ready.</summary>
    public bool PrepareHighlightTex()
    {
        if (!HighlightableObject.AnyHighlighted())
        {
            return false;
        }
        if (highlightTex == null)
        {
            highlightTex = RenderTexture.GetTemporary(Screen.width, Screen.height);
        }
        return true;
    }

    public RenderTexture GetHighlightTex()
    {
        return highlightTex;
    }

    public RenderTexture PrepareBlurTex(RenderTexture source)
    {
        if (blurTex == null)
        {
            blurTex = RenderTexture.GetTemporary(source.width, source.height);
        }
        return blurTex;
    }

    public void CleanupHighlightRTs()
    {
        if (highlightTex != null)
        {
            RenderTexture.ReleaseTemporary(highlightTex);
            highlightTex = null;
        }
        if (blurTex != null)
        {
            RenderTexture.ReleaseTemporary(blurTex);
            blurTex = null;
        }
    }
}
