/*
 * Draws a two-point line from this object toward its target, scaled by lengthMultiplier, and
 * destroys its own game object once the target is gone. Start only logs when no target is set.
 */
using UnityEngine;

public class StraightBeam : VFXTargetBase
{
    public LineRenderer lineRenderer;

    public Transform target;
    public override Transform Target
    {
        set { target = value; }
    }

    public float lengthMultiplier = 1.0F;

    void Start()
    {
        if(target == null)
            Logging.Logger.Error(GameLog.PLAYER, "StraightBeam requires a target to be set!: " + gameObject);
    }

    void LateUpdate()
    {
        if(target == null)
        {
            Destroy(gameObject);
            return;
        }

        Vector3 distance = target.position - transform.position;
        distance *= lengthMultiplier;

        // A zero-length result, such as with lengthMultiplier 0, hides the line.
        if(distance.x == 0 && distance.y == 0 && distance.z == 0)
        {
            lineRenderer.SetVertexCount(0);
            return;
        }

        lineRenderer.SetVertexCount(2);
        lineRenderer.SetPosition(0, transform.position);
        lineRenderer.SetPosition(1, transform.position + distance);
    }
}
