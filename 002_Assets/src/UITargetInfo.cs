global using UiTargetInfo = UITargetInfo;
using UnityEngine;

/// <summary>What the local player targets, for the HUD.</summary>
public class UITargetInfo
{
    public GameObject m_Object;
}
