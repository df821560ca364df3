using UnityEngine;

/// <summary>
/// Two-bone IK for an arm: bends the upper and lower bone so the end bone reaches the hand
/// target, with the elbow turned toward the elbow target.
/// </summary>
public class IKLimbSolver
{
    public Transform root, upper, middle, end, target, elbowTarget;
    public string limbName;

    public void _Start(Transform root, Transform upper, Transform middle, Transform end, Transform target, Transform elbowTarget, string limbName)
    {
        this.root = root;
        this.upper = upper;
        this.middle = middle;
        this.end = end;
        this.target = target;
        this.elbowTarget = elbowTarget;
        this.limbName = limbName;
    }
}
