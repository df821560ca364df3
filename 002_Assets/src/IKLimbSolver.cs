using UnityEngine;

/// <summary>
/// Two-bone IK for an arm: bends the upper and lower bone so the end bone reaches the hand
/// target, with the elbow turned toward the elbow target.
/// </summary>
public class IKLimbSolver
{
    /// <summary>What the hand bone does when the arm is solved.</summary>
    public enum HandRotations
    {
        KeepLocalRotation,
        UseTargetRotation,
    }

    public Transform root, upper, middle, end, target, elbowTarget;
    public string limbName;

    private HandRotations handRotationPolicy = HandRotations.KeepLocalRotation;
    private Quaternion handStartLocalRotation = Quaternion.identity;

    public void _Start(Transform root, Transform upper, Transform middle, Transform end, Transform target, Transform elbowTarget, string limbName)
    {
        this.root = root;
        this.upper = upper;
        this.middle = middle;
        this.end = end;
        this.target = target;
        this.elbowTarget = elbowTarget;
        this.limbName = limbName;
        if (end != null)
        {
            handStartLocalRotation = end.localRotation;
        }
    }

    public Transform ForeArmTransform()
    {
        return middle;
    }

    public Transform HandTransform()
    {
        return end;
    }

    public void SetHandTarget(Transform handTarget)
    {
        target = handTarget;
    }

    /// <summary>Places the hand target in its parent's space.</summary>
    public void SetHandTargetPosition(Vector3 localPosition)
    {
        if (target != null)
        {
            target.localPosition = localPosition;
        }
    }

    /// <summary>Turns the hand target in its parent's space (Euler angles).</summary>
    public void SetHandTargetRotation(Vector3 localEulerAngles)
    {
        if (target != null)
        {
            target.localEulerAngles = localEulerAngles;
        }
    }

    /// <summary>Places the elbow target in its parent's space.</summary>
    public void SetElbowTargetPosition(Vector3 localPosition)
    {
        if (elbowTarget != null)
        {
            elbowTarget.localPosition = localPosition;
        }
    }

    public void SetHandRotationPolicy(HandRotations policy)
    {
        handRotationPolicy = policy;
    }

    /// <summary>Puts the hand bone back to the local rotation it had when the solver was set up.</summary>
    public void ResetHand()
    {
        if (end != null)
        {
            end.localRotation = handStartLocalRotation;
        }
    }

    /// <summary>
    /// Solves the arm toward the hand target (a target out of reach is clamped to the arm's length)
    /// with the elbow bent toward the elbow target, then blends each bone's local rotation from its
    /// pose before the call by weight (0 leaves the pose, 1 is the solved pose).
    /// </summary>
    public void CalculateIK(float weight)
    {
        if (upper == null || middle == null || end == null || target == null || weight <= 0f)
        {
            return;
        }
        Quaternion upperBefore = upper.localRotation, middleBefore = middle.localRotation, endBefore = end.localRotation;
        Vector3 shoulder = upper.position;
        float upperLength = (middle.position - shoulder).magnitude;
        float lowerLength = (end.position - middle.position).magnitude;
        Vector3 toTarget = target.position - shoulder;
        if (upperLength <= 0f || lowerLength <= 0f || toTarget.sqrMagnitude <= 0f)
        {
            return;
        }
        float reach = Mathf.Clamp(toTarget.magnitude, Mathf.Abs(upperLength - lowerLength) + 0.0001f, upperLength + lowerLength - 0.0001f);
        Vector3 direction = toTarget.normalized;
        Vector3 hint = (elbowTarget != null ? elbowTarget.position : middle.position) - shoulder;
        Vector3 bend = hint - direction * Vector3.Dot(hint, direction);
        if (bend.sqrMagnitude < 1e-8f)
        {
            bend = Vector3.Cross(direction, Mathf.Abs(direction.y) < 0.99f ? Vector3.up : Vector3.right);
        }
        bend.Normalize();
        // Law of cosines: the angle at the shoulder between the reach line and the upper bone.
        float cosShoulder = Mathf.Clamp((upperLength * upperLength + reach * reach - lowerLength * lowerLength) / (2f * upperLength * reach), -1f, 1f);
        float shoulderAngle = Mathf.Acos(cosShoulder);
        Vector3 elbowPosition = shoulder + (direction * Mathf.Cos(shoulderAngle) + bend * Mathf.Sin(shoulderAngle)) * upperLength;
        Quaternion handWorld = end.rotation;
        upper.rotation = Quaternion.FromToRotation(middle.position - shoulder, elbowPosition - shoulder) * upper.rotation;
        Vector3 handPosition = shoulder + direction * reach;
        middle.rotation = Quaternion.FromToRotation(end.position - middle.position, handPosition - middle.position) * middle.rotation;
        if (handRotationPolicy == HandRotations.UseTargetRotation)
        {
            end.rotation = target.rotation;
        }
        else
        {
            end.localRotation = endBefore;
        }
        if (weight < 1f)
        {
            upper.localRotation = Quaternion.Slerp(upperBefore, upper.localRotation, weight);
            middle.localRotation = Quaternion.Slerp(middleBefore, middle.localRotation, weight);
            end.localRotation = Quaternion.Slerp(endBefore, end.localRotation, weight);
        }
    }

    /// <summary>Writes the arm's bone rotations (local Euler angles) for the server.</summary>
    public void PackIKBoneEulerAngles(IKBoneRotations rotations)
    {
        if (upper != null) rotations.m_UpperArmOrShoulderMounted = upper.localEulerAngles;
        if (middle != null) rotations.m_Forearm = middle.localEulerAngles;
        if (end != null) rotations.m_Hand = end.localEulerAngles;
    }

    /// <summary>Applies bone rotations written by PackIKBoneEulerAngles (a proxy's arm).</summary>
    public void UnpackIKBoneEulerAngles(IKBoneRotations rotations)
    {
        if (upper != null) upper.localRotation = Quaternion.Euler(rotations.m_UpperArmOrShoulderMounted);
        if (middle != null) middle.localRotation = Quaternion.Euler(rotations.m_Forearm);
        if (end != null) end.localRotation = Quaternion.Euler(rotations.m_Hand);
    }
}
