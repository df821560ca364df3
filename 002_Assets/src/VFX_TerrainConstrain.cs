/*
 * Keeps this object on the active terrain: translation snaps its height to the surface,
 * orientation turns its up axis to the terrain normal. The flags pick which runs once at Start and
 * which every LateUpdate, in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class VFX_TerrainConstrain : MonoBehaviour {

    public bool setOrientation = false;
    public bool updateOrientation = false;

    public bool setTranslation = true;
    public bool updateTranslation = true;

    void Start() {
        if (setTranslation) {
            TranslationConstraint();
        }
        if (setOrientation) {
            OrientationConstraint();
        }
    }

    void LateUpdate() {
        if (updateTranslation) {
            TranslationConstraint();
        }
        if (updateOrientation) {
            OrientationConstraint();
        }
    }

    void TranslationConstraint() {
        float terrainY = 0;
        // SampleHeight is relative to the terrain, so the terrain's own y is added; a sample of 12
        // with the terrain at y -5 gives 7.
        terrainY = Terrain.activeTerrain.SampleHeight(transform.position) + Terrain.activeTerrain.transform.position.y;
		Vector3 worldPosition = new Vector3(transform.position.x, terrainY, transform.position.z);
		transform.position = worldPosition;
    }

    void OrientationConstraint() {
        // World x and z divided by the terrain size serve as the 0 to 1 coordinates, so x 250 on a
        // 1000-wide terrain gives 0.25.
        Vector3 terrainNormal = Terrain.activeTerrain.terrainData.GetInterpolatedNormal(transform.position.x / Terrain.activeTerrain.terrainData.size.x, transform.position.z / Terrain.activeTerrain.terrainData.size.z);
        transform.rotation = Quaternion.FromToRotation(Vector3.up, terrainNormal);
    }
}
