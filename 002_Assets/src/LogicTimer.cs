/*
 * Settings for a timer: a duration, auto start, start, stop and reset objectives each paired with
 * the value that triggers them, outputs, and a Repeating bit. The class has no methods of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LogicTimer : MonoBehaviour
{
    public bool AutoStart;
    public float duration;
    public Flags flags;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int startObjective;
    public int startValue;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int stopObjective;
    public int stopValue;
    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int resetObjective;
    public int resetValue;

    public List<LogicGate.Output> outputs;

    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        Repeating = 1
    }
}
