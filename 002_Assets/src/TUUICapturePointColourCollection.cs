using UnityEngine;

/// <summary>The colours of a capture point's states.</summary>
[System.Serializable]
public class TUUICapturePointColourCollection
{
    public Color neutral = Color.white;
    public Color autobot = Color.white;
    public Color decepticon = Color.white;
}
