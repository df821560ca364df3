/*
 * Draws a line between this object and its target each frame, bending the interior points with
 * fresh random jitter, with a smooth travelling sine and cosine wave, or not at all. Start fixes
 * which end is the origin, and Update rewrites every vertex each frame.
 */
using UnityEngine;

public class LaserV2 : VFXTargetBase
{
    public LineRenderer LR;
    public int divisions = 50;
    public bool fromTarget;
    public Transform target;
    public Transform origin;

    public AnimationCurve offset = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 1), new Keyframe(1, 0));

    public enum laserType { randomize, smooth, straight };
    public laserType laserMethod;

    public float rAmplitude = 1.0F;
    public float rSpeed = 2.0F;
    public float rFrequency = 2.0F;

    public override Transform Target
    {
        set { target = value; }
    }

    void Start()
    {
        // The straight mode needs only the two endpoints, so the vertex count drops to 2 and
        // nothing is drawn between them.
        switch(laserMethod)
        {
            case laserType.randomize:
                break;
            case laserType.smooth:
                break;
            case laserType.straight:
                divisions = 2;
                break;
        }

        // With fromTarget clear, the ends are swapped so the line runs from the target to this
        // object; target must already be set by then.
        if(fromTarget)
            origin = transform;
        else
        {
            origin = target;
            target = transform;
        }
    }

    void Update()
    {
        // Interior points use t = i / divisions, so with 50 divisions they run from 0.02 to 0.96,
        // while the two ends are pinned separately.
        float DivDivInv = 1.0F / (float)divisions;
        LR.SetVertexCount(divisions);
        LR.SetPosition(0, origin.position);
        LR.SetPosition(divisions - 1, target.position);

        switch(laserMethod)
        {
            case laserType.randomize:
                for(int i = 1; i < divisions - 1; i++) 
                {
                    float t = DivDivInv * i;
                    Vector3 pos2 = Vector3.Lerp(origin.position, target.position, t);
                    // The jitter is new each frame and is scaled by the offset curve, which by
                    // default is 0 at both ends and 1 in the middle.
                    pos2 += new Vector3(Random.Range(-rAmplitude, rAmplitude), Random.Range(-rAmplitude, rAmplitude), Random.Range(-rAmplitude, rAmplitude)) * offset.Evaluate(t);
                    LR.SetPosition(i, pos2);
                }
                break;
            case laserType.smooth:
                    Vector3 direction = target.position - origin.position;
                    Quaternion rot = Quaternion.LookRotation(direction, Vector3.up);
                    Vector3 up = rot * Vector3.up;
                    Vector3 right = rot * Vector3.right;

                    for(int i = 1; i < divisions - 1; i++) 
                    {
                        float t = DivDivInv * i;
                        Vector3 pos2 = Vector3.Lerp(origin.position, target.position, t);
                        // Slightly different factors on the sine and the cosine (0.9 and 1.1) keep
                        // the two axes out of step, and the basis comes from the look rotation, so
                        // the wave stays across the beam.
                        float x = offset.Evaluate(t) * Mathf.Sin((t + Time.time * rSpeed) * rFrequency * 0.9f) * rAmplitude;
                        float y = offset.Evaluate(t) * Mathf.Cos((t + Time.time * rSpeed) * rFrequency * 1.1f) * rAmplitude;
                        Vector3 pos = right * x + up * y;
                        LR.SetPosition(i, pos2 + pos);
                    }

                break;
            case laserType.straight:
                break;
        }
    }



}
