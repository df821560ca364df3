/*
 * Draws a jittered line from this object toward its target each frame, with random offsets applied
 * in a frame aligned to the beam and shaped by the offset curve. The offsets are either redrawn
 * every frame or, with randomizeOnce, drawn once per point and reused. When referenceDistance is
 * set, the offsets and the point count can also scale with the beam's length.
 */
using UnityEngine;

public class RandomBeam : VFXTargetBase
{
    public LineRenderer lineRenderer;

    public int divisions = 15;
    public AnimationCurve offset = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 1), new Keyframe(1, 0));

    public float xRange = 1.0F;
    public float yRange = 1.0F;
    public float zRange = 1.0F;

    public float lengthMultiplier = 1.0F;
    public float offsetMultiplier = 1.0F;

    public Transform target;

    public override Transform Target
    {
        set { target = value; }
    }

    public float referenceDistance = 0.0F;
    public bool autoAdjustScale = false;
    public bool autoAdjustDivisions = false;

    private bool randomized = false;
    private Vector3 randVector;
    public bool randomizeOnce = false;
    private Vector3[] randVectorArray;

    void Start()
    {
    }

    void LateUpdate()
    {
        if(target == null)
            return;
        
        Vector3 position = target.transform.position - transform.position;
        position *= lengthMultiplier;

        
        // A zero-length beam has no look direction, so the line is hidden instead.
        if(position.x == 0 && position.y == 0 && position.z == 0)
        {
            lineRenderer.SetVertexCount(0);
            return;
        }
        
        
        Quaternion rot = Quaternion.LookRotation(position, Vector3.up);
        Vector3 up = rot * Vector3.up;
        Vector3 right = rot * Vector3.right;
        Vector3 forward = rot * Vector3.forward;

        int actualDivisions = divisions;
        if(referenceDistance != 0)
        {
            // With referenceDistance 10 and a beam 20 long the ratio is 2, so 15 divisions become
            // 30 points and the offsets double.
            float magnitudeRatio = position.magnitude / referenceDistance;

            if(autoAdjustScale)
            {
                up *= magnitudeRatio;
                right *= magnitudeRatio;
                forward *= magnitudeRatio;
            }

            if(autoAdjustDivisions)
            {
                actualDivisions = Mathf.RoundToInt(divisions * magnitudeRatio);
            }
        }
        
        // Dividing by the count minus one puts the first point at t 0 and the last at t 1 exactly.
        float DivDivInv = 1.0F / (float)(actualDivisions-1);
        lineRenderer.SetVertexCount(actualDivisions);

        // After the first frame the array is kept, unless the division count grows past its size.
        if(!randomized || randVectorArray.Length < actualDivisions)
        {
            randVectorArray = new Vector3[actualDivisions];
            randomized = false;
        }

        for(int i = 0; i < actualDivisions; i++) 
        {
            float t = DivDivInv * i;
            Vector3 pos2 = Vector3.Lerp(transform.position, transform.position + position, t);

            if(!randomizeOnce)
            {
                // Without randomizeOnce, a fresh offset is drawn for each point on each frame.
                randVector = new Vector3(Random.Range(-xRange, xRange), Random.Range(-yRange, yRange), Random.Range(-zRange, zRange));
            }
            else if (!randomized)
            {
                Vector3 randOffset = new Vector3(Random.Range(-xRange, xRange), Random.Range(-yRange, yRange), Random.Range(-zRange, zRange));
                randVectorArray[i] = randOffset;
            }

            Vector3 pos;

            if(randomizeOnce)
            {
                pos = right * randVectorArray[i].x + up * randVectorArray[i].y + forward * randVectorArray[i].z;
            }
            else
                pos = right * randVector.x + up * randVector.y + forward * randVector.z;

            // The offsets are scaled by the curve, which by default is 0 at both ends, so the ends
            // stay on this object and on the end point set by lengthMultiplier.
            lineRenderer.SetPosition(i, pos2 + pos * offset.Evaluate(t) * offsetMultiplier);
        }
        
        // From here on the stored per-point offsets are reused unless the array is rebuilt.
        randomized = true;
    }
}
