/*
 * Each frame draws a jagged arc from this object to a new random point on a sphere of
 * sphericalRadius around it. It walks in unit steps whose direction is nudged by inaccuracy until
 * it is within inaccuracy plus 0.5 of that point, then ends exactly on it.
 */
using UnityEngine;

public class PlasmaBall : MonoBehaviour
{
    public LineRenderer LR;
    public float arcLength = 1.0F;
    public float arcVariation = 0.5F;
    public float inaccuracy = 0.1F;
    public float sphericalRadius = 2.0F;

	void Start ()
    {
	
	}

    void LateUpdate ()
    {
        Vector3 pos = transform.position;
        LR.SetPosition(0, transform.position);

        Vector3 destination = pos + Random.onUnitSphere * sphericalRadius;
        int j = 1;

        while (Vector3.Distance(destination, pos) > (inaccuracy + 0.5f))
        {
            LR.SetVertexCount(j + 1);

            Vector3 dir = destination - pos;
            dir.Normalize();
            dir += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f)) * inaccuracy;
            dir.Normalize();
            dir += pos;
            LR.SetPosition(j, dir);
            j++;
            pos = dir;
        }

        LR.SetVertexCount(j + 1);
        LR.SetPosition(j, destination);
    }
}
