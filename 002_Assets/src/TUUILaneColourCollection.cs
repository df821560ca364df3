using UnityEngine;

/// <summary>The colours of a lane's states.</summary>
[System.Serializable]
public class TUUILaneColourCollection
{
    public Color neutral = Color.white;
    public Color autobot = Color.white;
    public Color decepticon = Color.white;
}
