using UnityEngine;

/// <summary>Holds the fraction (-1..1) that the faction lighting blends by.</summary>
public class RenderTweener : MonoBehaviour
{
    public float fraction;
}
