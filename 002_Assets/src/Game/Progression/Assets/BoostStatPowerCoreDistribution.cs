/*
 * A ScriptableObject asset holding a single serialized float array, MakeUpForLevelMap.
 */
namespace Game.Progression.Assets
{
  [System.Serializable]
  public class BoostStatPowerCoreDistribution : UnityEngine.ScriptableObject
  {
    [UnityEngine.SerializeField]
    public float[] MakeUpForLevelMap;
  }
}
