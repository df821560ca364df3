/*
 * Holds settings only: an input objective with the value that triggers it, a flag bit, and
 * weighted outputs that extend LogicGate.Output.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogicRandomSelector : MonoBehaviour
{
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        ExcludePreviousSelection = 1
    }

    [System.Serializable]
    public class RandomObjective : LogicGate.Output
    {
        public float weight;
    }

    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int inputObjective;
    public int inputValue = 1;
    public Flags flags;
    public List<RandomObjective> outputs;
}
