/*
 * Serializable per-stat settings: the stat id, an active flag, a cap on assignable points and a
 * percentage granted per point. They are exposed only through read-only properties.
 */
using System;
using UnityEngine;
using talneria;

namespace Game.Progression.Assets
{
  [Serializable]
  public class BotStatAssetData
  {
    [SerializeField, UID(typeof(WelreLia.BotStatId))]
    private WelreLia.BotStatId m_statId;

    public WelreLia.BotStatId StatId
    {
      get { return m_statId; }
    }

    [SerializeField]
    private bool m_active;

    public bool Active
    {
      get { return m_active; }
    }

    /// <summary>
    /// The inspector limits the point cap to the unsigned short range.
    /// </summary>
    [SerializeField, NumericField(TriggerProperties.PropertyNumberLimiter.UnsignedShort)]
    private int m_maxAssignablePoints;

    public int MaxAssignablePoints
    {
      get { return m_maxAssignablePoints; }
    }

    /// <summary>
    /// The per-point percentage is limited to 0..100 in the inspector.
    /// </summary>
    [SerializeField, NumericField(0f, 100f)]
    private float m_percentagePerPoint;

    public float PercentagePerPoint
    {
      get { return m_percentagePerPoint; }
    }

    public BotStatAssetData()
    {
      m_statId = default(WelreLia.BotStatId);
      m_active = true;
      m_maxAssignablePoints = 0;
      m_percentagePerPoint = 0f;
    }

    /// <summary>
    /// Both constructors leave the stat active with zero points and zero percentage; only the id
    /// differs.
    /// </summary>
    public BotStatAssetData(WelreLia.BotStatId pStatId)
    {
      m_statId = pStatId;
      m_active = true;
      m_maxAssignablePoints = 0;
      m_percentagePerPoint = 0f;
    }
  }
}
