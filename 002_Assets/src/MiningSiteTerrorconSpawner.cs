/*
 * On each extraction, computes a spawn chance that rises with the probe count from minSpawnChance
 * to maxSpawnChance, then rolls against it. Start also turns the weights of the spawn chance
 * settings into cumulative thresholds.
 */
using UnityEngine;

public class MiningSiteTerrorconSpawner : MonoBehaviour
{
    const float spawnIncreaseRate = 1;
    const int maxProbesInCalculation = 8;
    const float INITIAL_PROBE_AGGRO = 100;
    public string overrideSpawnSpotTag;

    public TerrorconSpawnChance[] spawnChanceSettings;

    private float spawnChance;
    public float minSpawnChance = 0.05f;
    public float maxSpawnChance = 0.2f;

	void Start()
	{
        SetSpawnThresholds();
	}

    private void SetSpawnThresholds()
    {
        float normaliseValue = 0;

        foreach (TerrorconSpawnChance chance in spawnChanceSettings)
        {
            normaliseValue += chance.spawnChanceWeight;
        }

        float sum = 0;
        foreach (TerrorconSpawnChance chance in spawnChanceSettings)
        {
            sum += chance.GetNormalizedValue(normaliseValue);
            // Thresholds accumulate normalised weights: weights 1 and 3 give thresholds of 0.25
            // and 1.0.
            chance.SetSpawnChanceThreshold(sum);
        }
    }

    public void Extract(int numProbes){
        // One probe maps to 0 and eight or more map to 1; zero probes is not clamped and gives
        // -1/7.
        float normProbes = Mathf.Min(1,(float)(numProbes-1)/(float)(maxProbesInCalculation - 1)  );

        // Simplifies to max − 2(max−min)(1−x)/(1+eˣ). With the defaults, x=0 gives 0.2 − 0.15 =
        // 0.05, the minimum, and x=1 gives 0.2, the maximum.
        spawnChance = -1 * ((1/(1 + Mathf.Exp((normProbes * spawnIncreaseRate))) ) * 
            (1- normProbes)*2*(maxSpawnChance-minSpawnChance) + 
            (1 - (maxSpawnChance-minSpawnChance))) + 1 + minSpawnChance;


        if(Random.value <= spawnChance){
            SpawnTerrorcon();
        }
    }

    private void SpawnTerrorcon()
    {
    }
    }

[System.Serializable]
public class TerrorconSpawnChance
{
    [HideInInspector]
    public NPCType npcType;

    [UidSection.Uid(typeof(WelreLia.NPC))]
    public int npc;
    public float spawnChanceWeight;

    private float spawnChanceThreshold;

    public float GetNormalizedValue(float normaliseValue) {
        return spawnChanceWeight/normaliseValue;
    }

    public void SetSpawnChanceThreshold(float f){
        spawnChanceThreshold = f;
    }

    public float GetSpawnChanceThreshold(){
        return spawnChanceThreshold;
    }

    public int NPCType
    {
        get
        {
            // An npc value in the NPC uid section is used; any other value falls back to the
            // legacy enum.
            return WelreLia.UidUtils.IsUidInSection<WelreLia.NPC>(npc) ? npc : (int)npcType;
        }
    }
}
