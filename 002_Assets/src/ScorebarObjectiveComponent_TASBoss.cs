/*
 * Shows a boss objective on the scorebar from this object's HealthComponent, icon and text on each
 * enable and each OnEQPlayerSpawnedClient RPC. Disabling dispatches
 * GameAlertStopBossObjective_TAS.
 */
using Assets.Scripts.Game.Events.Systems;
using ScorebarTASBossUntoggleEvent = GameAlertStopBossObjective_TAS;
using UnityEngine;
using uLink;

public class ScorebarObjectiveComponent_TASBoss : uLink.MonoBehaviour
{    
    public string icon;
    public TextID textID;
    
    private void SetupEventListener()
    {
        var data = new StartBossObjectiveMessage();
        data.icon = icon;
        data.healthComponent = GetComponent<HealthComponent>();
        data.Objective = textID;
        EventDispatcher.instance.DispatchEvent(data,true);
    }

    void OnDisable()
    {
        var data = new ScorebarTASBossUntoggleEvent();
        EventDispatcher.instance.DispatchEvent(data,true);
    }

    void OnEnable()
    {
        SetupEventListener();
    }

    [RPC]
    void OnEQPlayerSpawnedClient()
    {
        SetupEventListener();
    }
}
