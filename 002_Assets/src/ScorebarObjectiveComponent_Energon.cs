/*
 * Shows a mining objective on the scorebar. Enabling and the OnEQPlayerSpawnedClient RPC dispatch
 * a start message with the tracked objective id, target, icon and text. The
 * EQMiningObjectiveUpdate RPC dispatches the current value, and disabling dispatches the stop
 * message.
 */
using ScorebarEnergonUntoggleEvent = StopMiningObjectiveMessage;
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;
using uLink;

public class ScorebarObjectiveComponent_Energon : uLink.MonoBehaviour
{
    [talneria.TasObjectiveId]
    public int trackingObjective;
    public float target;
    public string icon;
    public TextID textID;

    private void SetupEventListener()
    {
        var data = new StartMiningObjectiveMessage();
        data.trackingObjective = trackingObjective;
        data.target = target;
        data.icon = icon;
        data.Objective = textID;
        EventDispatcher.instance.DispatchEvent(data, true);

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

    void OnDisable()
    {
        var data = new ScorebarEnergonUntoggleEvent();
        EventDispatcher.instance.DispatchEvent(data,true);
    }

    [RPC]
    void EQMiningObjectiveUpdate(int val)
    {
        var data = new UpdateMiningObjectiveMessage();
        data.current = val;
        EventDispatcher.instance.DispatchEvent(data,true);
    }
}
