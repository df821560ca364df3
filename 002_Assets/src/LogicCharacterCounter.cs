/*
 * Holds a serialized list that pairs objective uids with factions; it has no behaviour of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using WelreLia;

public class LogicCharacterCounter : MonoBehaviour
{
    [Serializable]
    public class Output
    {
        [ObjectiveDefinitionProperty]
        public int objective;
        public Faction faction;
    }

    public List<Output> outputs;
}
