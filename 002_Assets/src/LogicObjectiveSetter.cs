/*
 * Writes a fixed list of objective values once at Start, in list order, so a later entry for the
 * same objective overwrites an earlier one; a null list writes nothing.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogicObjectiveSetter : MonoBehaviour
{
    [System.Serializable]
    public class ObjectiveValue
    {
        // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
        [talneria.ObjectiveId]
        public int objective;
        public int value;
    }

    public List<ObjectiveValue> objectiveValues;

    private void Start()
    {
        if(objectiveValues != null){
            foreach( var value in objectiveValues ){
                Objectives.SetObjective(value.objective, value.value);
            }
        }
    }
}
