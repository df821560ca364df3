/*
 * Draws editor gizmos for every BoxCollider on this object and its children, solid or wireframe,
 * in the chosen colour, while show is set.
 */
using UnityEngine;

public class ColliderGizmo : MonoBehaviour
{
    public bool show = true;
    public Color color = Color.white;
    public bool solid = true;

    private void OnDrawGizmos()
    {
        if (show)
        {
            // Uses this object's transform for every box, so each is drawn at this object's origin
            // with only its size taken from the collider.
            Gizmos.matrix = this.transform.localToWorldMatrix;
            Gizmos.color = this.color;
            Collider[] boxColliders = this.GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider box in boxColliders)
            {
                if (this.solid)
                {
                    Gizmos.DrawCube(Vector3.zero, box.size);
                }
                else
                {
                    Gizmos.DrawWireCube(Vector3.zero, box.size);
                }
            }
        }
    }
}
