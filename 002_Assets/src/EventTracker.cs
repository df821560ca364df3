/*
 * Records the Time.time at which each named event was last logged, so callers can ask whether,
 * when and how long ago it happened. Clear forgets all events and ClearEvent forgets one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventTracker : MonoBehaviour
{
    private Dictionary<String, float> eventLookup = new Dictionary<String, float>();

    public void LogEvent(String eventName)
    {
        if (eventLookup.ContainsKey(eventName))
        {
            eventLookup.Remove(eventName);
        }
        // Logging a name that already exists replaces its time instead of throwing on the
        // duplicate key.
        eventLookup.Add(eventName, Time.time);
    }

    public bool HasEventOccurred(String eventName)
    {
        return eventLookup.ContainsKey(eventName);
    }

    public float TimeOfEvent(String eventName)
    {
        // A value of -1 marks a missing event, and TimeSinceEvent relies on that value being
        // negative.
        float eventTime = -1;
        if (!eventLookup.TryGetValue(eventName, out eventTime))
        {
            eventTime = -1;
        }
        return eventTime;           
    }

    //returns -1 if the event hasn't occurred
    public float TimeSinceEvent(String eventName)
    {
        float eventTime = TimeOfEvent(eventName);
        if (eventTime >= 0)
        {
            return Time.time - eventTime;
        }
        return -1;
    }

    public void Clear()
    {
        eventLookup.Clear();
    }

    public void ClearEvent(String eventName)
    {
        if(eventLookup.ContainsKey(eventName))
        {
            eventLookup.Remove(eventName);
        }
    }
}
