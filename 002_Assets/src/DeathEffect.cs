using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;

/// <summary>
/// Unlike scan effect, this is a one-shot type of effect to be played on the
/// death of an object (currently a robot sub object.)
/// 
/// optionally will swap materials, for those objects that use the uncommon 
/// dual-texture concept.  This involves specifying an original and alternate
/// material, and the main texture will be swaped into a named texture of that
/// material.
/// </summary>
public class DeathEffect : MonoBehaviour
{
    [Serializable]
    public class MaterialSwap
    {
        public Material originalMaterial;
        public Material replacementMaterial;
    }

    //list of materialSwaps to perform
    public List<MaterialSwap> materialSwaps;
   
	public string sourceTexture = "_MainTex";
	public string destinationTexture = "_BaseTex";

    //Animation to play
    public AnimationClip ShaderAnimClip;

    private Dictionary<SkinnedMeshRenderer, Material[]> originalMaterials = new Dictionary<SkinnedMeshRenderer, Material[]>();
    private SkinnedMeshRenderer[] allSkinnedMeshRenderers;
    private void Awake()
    {
        //get all meshes that we are going to target, and store their original materials
        allSkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer currentSkinnedMeshRenderer in allSkinnedMeshRenderers)
        {
            // The material arrays captured here are reapplied on every enable, undoing swaps made
            // by Play when the object is reused.
            originalMaterials.Add(currentSkinnedMeshRenderer, currentSkinnedMeshRenderer.materials);
        }
    }

    // this is to preset the materials on load
    private void OnEnable()
    {
        foreach (SkinnedMeshRenderer currentSkinnedMeshRenderer in allSkinnedMeshRenderers)
        {
            currentSkinnedMeshRenderer.materials = originalMaterials[currentSkinnedMeshRenderer];
        }
    }

    //play the animation
	public void Play()
	{
        // Renderers are looked up again here, so ones added after Awake are also swapped but not
        // restored by OnEnable.
        SkinnedMeshRenderer[] allDeathEffectSkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach(SkinnedMeshRenderer currentSkinnedMeshRenderer in allDeathEffectSkinnedMeshRenderers )
        {
            foreach (MaterialSwap currentMaterialSwap in materialSwaps)
            {
                Material currentOriginalMaterial = currentMaterialSwap.originalMaterial;
                Material currentReplacementMaterial = currentMaterialSwap.replacementMaterial;
                // Accessing .material creates a per-renderer instance named with the " (Instance)"
                // suffix, so the match is against that suffixed name.
                if (currentSkinnedMeshRenderer.material.name.Equals(currentOriginalMaterial.name + " (Instance)"))
                {
                    Texture MainTexture = currentSkinnedMeshRenderer.material.GetTexture(sourceTexture);
                    // A missing source texture is only logged; the swap still happens with a null
                    // texture.
                    if (MainTexture == null)
                    {                        
                        Logger.Error(GameLog.CHARACTER, "DeathEffect: Texture not found " + sourceTexture);
                    }
                        
                    // Replaces all of the renderer's materials with one, so multi-material meshes
                    // lose their other slots.
                    Material[] newMaterials = new Material[1];
                    newMaterials[0] = new Material(currentReplacementMaterial);
                    newMaterials[0].shader = currentReplacementMaterial.shader;
                    newMaterials[0].CopyPropertiesFromMaterial(currentReplacementMaterial);
                    newMaterials[0].SetTexture(destinationTexture, MainTexture);
                    currentSkinnedMeshRenderer.materials = newMaterials;
                    
                    Animation animation = currentSkinnedMeshRenderer.gameObject.GetComponent<Animation>();
                    if (animation == null )
                    {
                        animation = currentSkinnedMeshRenderer.gameObject.AddComponent<Animation>();
                    }
                    // The clip is added on every Play, so repeated deaths re-register it under the
                    // same name.
                    animation.AddClip(ShaderAnimClip, ShaderAnimClip.name);
                    animation.Play(ShaderAnimClip.name);
                }
            }
        }

        HighlightableObject highlightableObject = GetComponent<HighlightableObject>();
        if(highlightableObject)
        {
            // Refreshes the highlight component, which otherwise keeps using the pre-swap
            // materials.
            highlightableObject.ReinitMaterials();
        }
    }

    private void DebugDisplayMaterialsAndShaders()
    {
        SkinnedMeshRenderer[] allDeathEffectSkinnedMeshRenderers = gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach( SkinnedMeshRenderer rend in allDeathEffectSkinnedMeshRenderers)
        {
            Logger.Info(GameLog.CHARACTER, rend.gameObject.name + " " + rend.material.name + " " + rend.material.shader.name);
        }
    }
}
