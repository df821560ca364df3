/*
 * Draws a wavy line from this object to a target transform, or to an anchor's position when no
 * target is set, with up to three travelling sine waves applied across, up and along the beam and
 * shaped by the offset curve. Each point eases toward its new position from where it was last
 * frame, which is stored in previousPositions; that array grows as the point count rises. OnEnable
 * hides the line and resets this state. SetTarget and SetAnchor clear hasRunOnce so the next frame
 * updates even when the line is off-screen.
 */
using UnityEngine;

public class WaveBeam : VFXTargetBase
{
    public LineRenderer lineRenderer;
    public int divisions = 50;
    public AnimationCurve offset = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, 1), new Keyframe(1, 0));

    public float xAmplitude = 1.0F;
    public float yAmplitude = 1.0F;
    public float zAmplitude = 0;
    public float xSpeed = 2.0F;
    public float ySpeed = 2.0F;
    public float zSpeed = 2.0F;
    public float xFrequency = 2.0F;
    public float yFrequency = 2.0F;
    public float zFrequency = 2.0F;
    public float xPhase = 0;
    public float yPhase = 1.47F;
    public float zPhase = 0;
    public float maxScale = 2.0F;

    public float lengthMultiplier = 1.0F;

    public AnimationCurve updateSpeed = new AnimationCurve(new Keyframe(0, 1), new Keyframe (1, 1));
    private Vector3[] previousPositions = new Vector3[0];

    void OnEnable()
    {
        // The line stays hidden until the first LateUpdate has filled every position, so no stale
        // vertices are shown.
        gameObject.GetComponent<LineRenderer>().enabled = false;
        previousPositions = new Vector3[0];
        oldPointCount = 0;
        hasRunOnce = false;
    }

    public Transform target;
    public PlayerParticleAnchor anchor;

    public override Transform Target
    {
        set { target = value; }
    }

    private int oldPointCount = 0;
    private bool hasRunOnce = false;

    public float referenceDistance = 0.0F;
    public bool autoAdjustScale = false;
    public bool autoAdjustFrequency = false;
    public bool autoAdjustDivisions = false;

    void LateUpdate()
    {        
        // After the first full update, a line that is enabled but off-screen keeps its last
        // positions.
        if(hasRunOnce && lineRenderer.enabled && !lineRenderer.isVisible)
            return;

        if(target == null && anchor == null)
            return;

        Vector3 position;
        if(target)
            position = target.position;
        else
            position = anchor.GetPosition();

        position = position - transform.position;
        position *= lengthMultiplier;

        
        if(position.x == 0 && position.y == 0 && position.z == 0)
        {
            lineRenderer.SetVertexCount(0);
            return;
        }
        
        
        Quaternion rot = Quaternion.LookRotation(position, Vector3.up);
        Vector3 up = rot * Vector3.up;
        Vector3 right = rot * Vector3.right;
        Vector3 forward = rot * Vector3.forward;

        // Negating time makes each wave travel from this object toward the target when its speed
        // is positive.
        float offsetTime = -Time.time;

        float tempXFreq = xFrequency;
        float tempYFreq = yFrequency;
        float tempZFreq = zFrequency;

        float tempXPhase = xPhase;
        float tempYPhase = yPhase;
        float tempZPhase = zPhase;

        int actualDivisions = divisions;
        if(referenceDistance != 0)
        {
            float magnitudeRatio = position.magnitude / referenceDistance;

            if(autoAdjustScale)
            {
                // maxScale caps the stretch: at a ratio of 3 with maxScale 2, the offsets only
                // double.
                float cappedMagnitudeRatio = Mathf.Min(maxScale, magnitudeRatio);
                up *= cappedMagnitudeRatio;
                right *= cappedMagnitudeRatio;
                forward *= cappedMagnitudeRatio;
            }

            if(autoAdjustFrequency)
            {
                tempXFreq *= magnitudeRatio;
                tempYFreq *= magnitudeRatio;
                tempZFreq *= magnitudeRatio;
                // The phase shift cancels the extra time term from the scaled frequency. (t -
                // time*speed)*freq*ratio + phase + time*speed*freq*(ratio-1) equals t*freq*ratio -
                // time*speed*freq + phase, so longer beams hold more waves but each point still
                // oscillates at the unscaled rate.
                tempXPhase -= offsetTime * xSpeed * xFrequency * (magnitudeRatio - 1.0F);
                tempYPhase -= offsetTime * ySpeed * yFrequency * (magnitudeRatio - 1.0F);
                tempZPhase -= offsetTime * zSpeed * zFrequency * (magnitudeRatio - 1.0F);

            }

            if(autoAdjustDivisions)
            {
                // At least two points are kept, so the divisor below is never zero.
                actualDivisions = Mathf.Max(Mathf.RoundToInt(divisions * magnitudeRatio), 2);
            }
        }
        
        float DivDivInv = 1.0F / (float)(actualDivisions-1);
        lineRenderer.SetVertexCount(actualDivisions);

        if(actualDivisions != oldPointCount)
        {
            if(actualDivisions > oldPointCount)
            {
                // Existing eased positions are kept. When the count shrinks, the larger array
                // stays and only the first actualDivisions entries are used.
                Vector3[] expandedPositions = new Vector3[actualDivisions];
                System.Array.Copy(previousPositions, expandedPositions, System.Math.Min(previousPositions.Length, expandedPositions.Length));
                previousPositions = expandedPositions;
            }

            int start = oldPointCount;
            //NOTE: the first time we create a beam, there isn't an array, so we have to create it ourselves instead of copying
            if(oldPointCount == 0)
            {
                previousPositions[0] = transform.position;
                start = 1;
            }

            // New points start on the previous last point, so added points grow out from it
            // instead of from the world origin.
            for(int h = start; h < actualDivisions; h++)
            {
                previousPositions[h] = previousPositions[h-1];
            }
            oldPointCount = actualDivisions;
        }

        for(int i = 0; i < actualDivisions; i++) 
        {
            float t = DivDivInv * i;
            Vector3 pos2 = Vector3.Lerp(transform.position, transform.position + position, t);
            float x = Mathf.Sin((t + offsetTime * xSpeed) * tempXFreq + tempXPhase) * xAmplitude;
            float y = Mathf.Sin((t + offsetTime * ySpeed) * tempYFreq + tempYPhase) * yAmplitude;
            float z = Mathf.Sin((t + offsetTime * zSpeed) * tempZFreq + tempZPhase) * zAmplitude;
            Vector3 pos = right * x + up * y + forward * z;
            Vector3 targetPos = pos2 + pos * offset.Evaluate(t);
            // At 60 fps with the default curve of 1 the factor is 1, and points snap to their
            // targets. At 120 fps it is 0.5, so each point eases halfway each frame. Lerp clamps
            // any factor above 1.
            Vector3 newPos = Vector3.Lerp(previousPositions[i], targetPos, updateSpeed.Evaluate(t) * Time.deltaTime*60.0F);
            lineRenderer.SetPosition(i, newPos);

            previousPositions[i] = newPos;
        }
        if(!lineRenderer.enabled)
            lineRenderer.enabled = true;
        
        hasRunOnce = true;
    }

    public void SetTarget(Transform value)
    {
        target = value;
        hasRunOnce = false;
    }

    public void SetAnchor(PlayerParticleAnchor value)
    {
        anchor = value;
        hasRunOnce = false;
    }
}
