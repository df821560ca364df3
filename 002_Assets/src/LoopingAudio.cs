/*
 * Holds a set of Fabric event names to play as loops on this object, and waits for an optional
 * AudioRequire to finish loading before posting them. Init must be called once before Add, Remove
 * or SwitchTo. Until the first play, those calls only edit the set; afterwards they post PlaySound
 * or StopSound right away. Destroying the object stops every active event.
 */
using System.Collections.Generic;
using System.Linq;
using Fabric;
using UnityEngine;

[AddComponentMenu("")]
public sealed class LoopingAudio : MonoBehaviour
{
    private HashSet<string> activeEvents = new HashSet<string>();
    private AudioRequire audioRequireToWaitFor;
    private bool haveTriggeredEvents;
    private bool isInitialised;

    public void Add(string eventName)
    {
        if (!this.isInitialised)
        {
            throw new System.Exception("Please initialise first!");
        }
        // HashSet.Add returns false for a name already present, so an event is never posted twice.
        if (this.activeEvents.Add(eventName) && this.haveTriggeredEvents)
        {
            AudioManager.PostEvent(eventName, ActionType.PlaySound, base.gameObject);
        }
    }

    public void Init(AudioRequire require, string eventName = null)
    {
        if (this.isInitialised)
        {
            throw new System.Exception("Can't initialise twice!");
        }
        this.isInitialised = true;
        this.audioRequireToWaitFor = require;
        if (eventName != null)
        {
            this.activeEvents.Add(eventName);
        }
    }

    private void OnDestroy()
    {
        this.RemoveAll();
    }

    public void Remove(string eventName)
    {
        if (!this.isInitialised)
        {
            throw new System.Exception("Please initialise first!");
        }
        // Before the first play nothing has been posted, so removal only edits the set.
        if (this.activeEvents.Remove(eventName) && this.haveTriggeredEvents)
        {
            AudioManager.PostEvent(eventName, Fabric.ActionType.StopSound, base.gameObject);
        }
    }

    public void RemoveAll()
    {
        // Iterates over a copy because Remove changes the set.
        foreach (string str in this.activeEvents.ToArray<string>())
        {
            this.Remove(str);
        }
    }

    public void SwitchTo(string eventName)
    {
        if (!this.isInitialised)
        {
            throw new System.Exception("Please initialise first!");
        }
        foreach (string str in this.activeEvents.ToArray<string>())
        {
            // An already-active eventName is kept and not restarted, because the Add below then
            // finds it already present.
            if (str != eventName)
            {
                this.Remove(str);
            }
        }
        this.Add(eventName);
    }

    private void Update()
    {
        // Fires once: on the first Update after Init when no AudioRequire was given, otherwise
        // once HasLoaded is true.
        if ((this.isInitialised && !this.haveTriggeredEvents) && ((this.audioRequireToWaitFor == null) || this.audioRequireToWaitFor.HasLoaded))
        {
            foreach (string str in this.activeEvents)
            {
                AudioManager.PostEvent(str, Fabric.ActionType.PlaySound, base.gameObject);
            }
            this.haveTriggeredEvents = true;
        }
    }
}
