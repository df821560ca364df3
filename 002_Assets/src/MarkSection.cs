using UnityEngine;

/// <summary>The component that holds the skid-mark mesh sections SkidmarkManager draws into.</summary>
public class MarkSection : MonoBehaviour
{
}
