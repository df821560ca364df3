/*
 * Shows a generator objective on the scorebar, built from the HealthComponents of the listed
 * generator objects. Enabling and the OnEQPlayerSpawnedClient RPC rebuild that list and send it
 * with the icon and text in a start message, and disabling dispatches the stop message.
 */
using Assets.Scripts.Game.Events.Systems;
using ScorebarCoreUntoggleEvent = StopGeneratorObjectiveMessage;
using System.Collections.Generic;
using UnityEngine;
using uLink;

public class ScorebarObjectiveComponent_Generator : uLink.MonoBehaviour
{
    public List<GameObject> generatorObjects;
    public string icon;
    public TextID textID;
    
    List<HealthComponent> generatorHealthComponents = new List<HealthComponent>();


    private void SetupEventListener()
    {
        // A fresh list each time, so a repeated setup neither duplicates entries nor alters the
        // list sent in an earlier message; objects without a HealthComponent are logged and left
        // out.
        generatorHealthComponents = new List<HealthComponent>();
        foreach (var item in generatorObjects)
        {
            var comp = item.GetComponent<HealthComponent>();
            if (comp != null)
            {
                generatorHealthComponents.Add(comp);
            }
            else
            {
                Logging.Logger.Error(GameLog.GAME_COMPONENTS, "HealthComponent is null for  " + item);
            }
        }

        var discoveryData = new StartGeneratorObjectiveMessage();
        discoveryData.icon = icon;
        discoveryData.Objective = textID;
        discoveryData.healthComponents = generatorHealthComponents;

        EventDispatcher.instance.DispatchEvent(discoveryData, true);
    }

    void OnDisable()
    {
        var data = new ScorebarCoreUntoggleEvent();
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
