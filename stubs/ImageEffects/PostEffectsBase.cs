// Stand-in for the engine's Standard Assets image-effect base (PostEffectsBase): checks support, makes the
// effect's materials from its shaders and turns the effect off when it can't run. Nothing is drawn.
using UnityEngine;

public class PostEffectsBase : MonoBehaviour
{
    protected bool isSupported = true;

    protected virtual void OnEnable()
    {
        OnEnableBase();
    }

    protected virtual void Start()
    {
        StartBase();
    }

    protected void OnEnableBase()
    {
        isSupported = true;
    }

    protected void StartBase()
    {
        CheckResources();
    }

    protected virtual bool CheckResources()
    {
        return isSupported;
    }

    protected bool CheckSupport(bool needDepth)
    {
        isSupported = SystemInfo.supportsImageEffects && SystemInfo.supportsRenderTextures;
        return isSupported;
    }

    /// <summary>The material for the shader (the one given when it already uses it); a missing shader turns support off.</summary>
    protected Material CheckShaderAndCreateMaterial(Shader shader, Material material)
    {
        if (shader == null)
        {
            isSupported = false;
            return null;
        }
        if (material != null && material.shader == shader)
        {
            return material;
        }
        Material created = new Material(shader);
        created.hideFlags = HideFlags.DontSave;
        return created;
    }

    protected void ReportAutoDisable()
    {
        Debug.LogWarning("The image effect " + ToString() + " has been disabled as it's not supported on the current platform.");
        enabled = false;
    }
}
