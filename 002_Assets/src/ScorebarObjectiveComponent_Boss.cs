/*
 * Shows a boss objective on the scorebar. Each enable and each OnEQPlayerSpawnedClient RPC
 * dispatches a start message with this object's HealthComponent, icon and text, and disabling
 * dispatches the stop message.
 */
using Assets.Scripts.Game.Events.Systems;
using ScorebarBossUntoggleEvent = StopBossObjectiveMessage;
using UnityEngine;
using uLink;

public class ScorebarObjectiveComponent_Boss : uLink.MonoBehaviour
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
        var data = new ScorebarBossUntoggleEvent();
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
