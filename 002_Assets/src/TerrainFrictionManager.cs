/*
 * Maps each terrain type to the tuning values in the inspector-filled m_TerrainSettings array.
 * Every getter scans the array in order and returns one field of the first entry whose m_Type
 * matches. It returns 0 when no entry matches.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// One row per terrain type. The defaults apply only to rows created in the inspector, not to
/// lookups that find no row.
/// </summary>
[Serializable]
public class TerrainSetting {
  public string name;
  public TerrainType m_Type;
  public float m_ForwardStiffnessAdjust;
  public float m_SidewaysStiffnessAdjust;
  public float m_SpeedModifier = 1.0f;
  public float m_SlopePenaltyDragValue = 5.0f;
  public float m_SlopePenaltyEngineValue = 0.5f;
}

public class TerrainFrictionManager : MonoBehaviour {
  public float GetForwardsStiffnessAdjust(TerrainType a_SurfaceType) {
    // The scan is linear, so with duplicate types only the earliest entry is ever read.
    for (int index = 0; index < m_TerrainSettings.Length; index++) {
      if (m_TerrainSettings[index].m_Type == a_SurfaceType) {
        return m_TerrainSettings[index].m_ForwardStiffnessAdjust;
      }
    }

    return 0;
  }

  public float GetSidewaysStiffnessAdjust(TerrainType a_SurfaceType) {
    for (int index = 0; index < m_TerrainSettings.Length; index++) {
      if (m_TerrainSettings[index].m_Type == a_SurfaceType) {
        return m_TerrainSettings[index].m_SidewaysStiffnessAdjust;
      }
    }

    return 0;
  }
  
  public float GetSpeedModifier(TerrainType a_SurfaceType) {
    for (int index = 0; index < m_TerrainSettings.Length; index++) {
      if (m_TerrainSettings[index].m_Type == a_SurfaceType) {
        return m_TerrainSettings[index].m_SpeedModifier;
      }
    }

    // A missing terrain type gives a speed modifier of 0, not the 1.0 that a new row starts with.
    return 0;
  }
  
  public float GetSlopePenaltyDragValue(TerrainType a_SurfaceType) {
    for (int index = 0; index < m_TerrainSettings.Length; index++) {
      if (m_TerrainSettings[index].m_Type == a_SurfaceType) {
        return m_TerrainSettings[index].m_SlopePenaltyDragValue;
      }
    }

    // A missing type also gives 0 here rather than the row defaults of 5 for drag and 0.5 for the
    // engine penalty.
    return 0;
  }
  
  public float GetSlopePenaltyEngineValue(TerrainType a_SurfaceType) {
    for (int index = 0; index < m_TerrainSettings.Length; index++) {
      if (m_TerrainSettings[index].m_Type == a_SurfaceType) {
        return m_TerrainSettings[index].m_SlopePenaltyEngineValue;
      }
    }

    return 0;
  }
  
  /// <summary>
  /// This must be assigned before any getter runs, because every getter reads its Length.
  /// </summary>
  public TerrainSetting[] m_TerrainSettings;
}
