/*
 * Each frame, sets one texture's tiling on a material of this object's renderer to the world scale
 * times unitTiling, so the texture keeps its size per world unit as the object scales; lossyScale
 * (2, 3) with unitTiling (1, 0.5) gives tiling (2, 1.5).
 */
using UnityEngine;

public class ScaleTexture : MonoBehaviour {

    public int materialIndex = 0;
    public Vector2 unitTiling = new Vector2(1.0f, 1.0f);
    public string textureName = "_MainTex";

    private Material material;

    void Start() {
        if (renderer == null) {
            Debug.LogError("Failed to get renderer on: " + gameObject, gameObject);
            enabled = false;
            return;
        }

        material = (renderer.materials != null) ? renderer.materials[materialIndex] : null;
        if (!material) {
            Debug.LogError("Failed to get Material: " + gameObject, gameObject);
            enabled = false;
            return;
        }
    }

    void LateUpdate() {
        if (renderer && renderer.enabled && material) {
            Vector2 scale = new Vector2(transform.lossyScale.x * unitTiling.x, transform.lossyScale.y * unitTiling.y);
            material.SetTextureScale(textureName, scale);
        }
    }
}
