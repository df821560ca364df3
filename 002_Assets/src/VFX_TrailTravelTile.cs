/*
 * Tiles a trail texture along the distance this object has moved since it was enabled, setting
 * scale and offset on each listed texture of one renderer material whenever the object moves. The
 * distance restarts at zero on each enable, and enable disables the component if the renderer or
 * that material is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class VFX_TrailTravelTile : MonoBehaviour {
	float uvOffset;
	public bool randomStartU = false;
    Vector3 lastWorldPosition;
    float distanceTravelled;

    public Vector2 unitTiling = new Vector2(1.0f, 1.0f);
    public List<string> textureList = new List<string>();

    public int materialIndex = 0;

    Material material;

    void OnEnable()
    {
        lastWorldPosition = transform.position;

        distanceTravelled = 0;

        if (randomStartU)
        {
            uvOffset = Random.Range(0.0f, 1.0f);
        }

        if (renderer == null)
        {
            Debug.LogError("Failed to get renderer on: " + gameObject, gameObject);
            enabled = false;
            return;
        }

        material = (renderer.materials != null && renderer.materials.Length > materialIndex) ? renderer.materials[materialIndex] : null;
        if (!material)
        {
            Debug.LogError("Failed to get Material: " + gameObject, gameObject);
            enabled = false;
            return;
        }
    }

    void OnDisable() {
    }

	void LateUpdate() {
        if (transform.position != lastWorldPosition)
        {
            Vector3 distance = lastWorldPosition - transform.position;
            distanceTravelled += Mathf.Abs(distance.magnitude);

            if (renderer && renderer.enabled && material)
            {

                // Scale x grows with distance so the texture repeats once per 1/unitTiling.x
                // units; the offset is 1 minus its fractional part plus the random start, so 3.4
                // units at tiling 1 gives scale (3.4, 1) and offset 0.6.
                Vector2 scale = new Vector2(distanceTravelled * unitTiling.x, unitTiling.y);
                Vector2 offset = new Vector2((1 - (scale.x - Mathf.Floor(scale.x))) + uvOffset, 0.0f);
                for (int i = 0; i < textureList.Count; i++)
                {
                    material.SetTextureScale(textureList[i], scale);
                    material.SetTextureOffset(textureList[i], offset);
                }
            }

            lastWorldPosition = transform.position;
        }
    }
}
