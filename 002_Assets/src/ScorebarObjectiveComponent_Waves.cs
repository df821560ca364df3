/*
 * Shows a waves objective on the scorebar. Enabling and the OnEQPlayerSpawnedClient RPC collect
 * the NPCSpawnSequence of each listed wave object, point each one back at this component and send
 * them with the icon and text. Disabling dispatches the stop message, and
 * OnUIReportingGroupKillCount forwards kill counts in an update message.
 */
using Assets.Scripts.Game.Events.Systems;
using ScorebarWaveUntoggleEvent = StopWavesObjectiveMessage;
using ScorebarWaveUpdateEvent = UpdateWavesObjectiveMessage;
using UnityEngine;
using uLink;

public class ScorebarObjectiveComponent_Waves : uLink.MonoBehaviour
{
    public string icon;
    public TextID textID;
    public System.Collections.Generic.List<GameObject> waveObjects;
    
    System.Collections.Generic.List<NPCSpawnSequence> spawnSequenceComponents = new System.Collections.Generic.List<NPCSpawnSequence>();
    

    private void SetupEventListener()
    {
        // Rebuilt on each setup so repeats do not duplicate sequences; wave objects without an
        // NPCSpawnSequence are skipped without a log.
        spawnSequenceComponents = new System.Collections.Generic.List<NPCSpawnSequence>();
        foreach (var item in waveObjects)
        {
            NPCSpawnSequence comp = item.GetComponent<NPCSpawnSequence>();
            if (comp)
            {
                comp.wavesComponent = this;
                spawnSequenceComponents.Add(comp);
            }
        }

        var discoveryData = new StartWavesObjectiveMessage();
        discoveryData.icon = icon;
        discoveryData.Objective = textID;
        discoveryData.spawnSequenceComponents = spawnSequenceComponents;

        EventDispatcher.instance.DispatchEvent(discoveryData,true);
    }

    private void OnDisable()
    {
        var data = new ScorebarWaveUntoggleEvent();
        EventDispatcher.instance.DispatchEvent(data, true);
    }

    private void OnEnable()
    {
        SetupEventListener();
    }

    [RPC]
    private void OnEQPlayerSpawnedClient()
    {
        SetupEventListener();
    }

    [RPC]
    public void OnUIReportingGroupKillCount(int killCount)
    {
        var data = new ScorebarWaveUpdateEvent();
        data.killCount = killCount;
        EventDispatcher.instance.DispatchEvent(data,true);
    }
}
