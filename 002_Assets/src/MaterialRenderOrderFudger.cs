/*
 * Shifts the render queue of the materials on this object's renderers by sortingFudge, once at
 * Start; applyToChildren also takes children, inactive ones included.
 */
using UnityEngine;

public class MaterialRenderOrderFudger : MonoBehaviour {
    public int sortingFudge = 0;
    public bool applyToChildren = false;

    // Use this for initialization
    void Start () {
        Renderer[] renderers;
        if (applyToChildren) {
            renderers = gameObject.GetComponentsInChildren<Renderer>(true);
        } else {
            renderers = gameObject.GetComponents<Renderer>();
        }
        foreach (Renderer render in renderers) {
            // materials hands back this renderer's own copies, so the shift leaves the shared
            // material assets unchanged.
            foreach (Material mat in render.materials) {
                mat.renderQueue += sortingFudge;
            }
        }
    }
}
