/*
 * Sizes the object to an arc's extent and passes inner length, outer length and the half-angle in
 * radians to the material's _ArcParams. Setting the inspector flag recalculateArc triggers one
 * rebuild.
 */
using UnityEngine;

public class VFX_ArcScaleControl : MonoBehaviour
{
    public float innerLength;
    public bool recalculateArc;
    public float outerLength = (1f);
    public float halfArcAngle = 45;

    void Start() 
    {
        RecalculateArc();    
    }

    void Update()
    {
        if (recalculateArc)
        {
            RecalculateArc();    
            recalculateArc = false;
        }
    }

    public void RecalculateArc()
    {
        float theta = Mathf.Tan((Mathf.PI / 180f) * halfArcAngle);
        // Width is outerLength × tan(halfAngle): 45° with length 1 gives scale (1, 1, 1), and 30°
        // with length 2 gives about (1.15, 1.15, 2).
        float newScale = outerLength * theta;
        transform.localScale = new Vector3(newScale, newScale, outerLength);
        renderer.material.SetVector("_ArcParams", new Vector4(innerLength, outerLength, Mathf.PI / 180f * halfArcAngle, 0));
    }

    void OnDrawGizmosSelected() 
    {
        Gizmos.color = Color.yellow;
        
        if (transform.renderer != null) 
        {
            Gizmos.DrawSphere(transform.renderer.bounds.center, 0.1f);
            Gizmos.DrawWireCube(transform.renderer.bounds.center, transform.renderer.bounds.size);
        }
    } 
}
