using UnityEngine;

/// <summary>Keeps a widget at a pixel offset from its anchor.</summary>
public class TUUIAnchorPixelOffset : MonoBehaviour
{
}
