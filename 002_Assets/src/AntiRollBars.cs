using UnityEngine;

/// <summary>Anti-roll bars of a ground vehicle; the vehicles require it on their object.</summary>
public class AntiRollBars : MonoBehaviour
{
}
