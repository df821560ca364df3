/*
 * Serializable building blocks for objective-driven logic. Input compares an objective's value
 * against a constant. Output names an objective, an action and an amount. The component holds the
 * inputs, a gate type, and output lists for true and false.
 */
using System.Collections.Generic;
using UnityEngine;
using WelreLia;

public class LogicGate : MonoBehaviour
{
    [System.Serializable]
    public class Input
    {
        [ObjectiveDefinitionProperty]
        public int objective;
        public Comparison comparison;
        public int value;

        /// <summary>
        /// Holds the outcome of the last Evaluate call; it can also be set through State.
        /// </summary>
        bool state;

        public bool State
        {
            get { return state; }
            set { state = value; }
        }

        public bool Evaluate()
        {
            int val = 0;
            // An invalid uid compares as 0. GreaterThan with value 0 is then false, and
            // LessThanOrEqual with 0 is true.
            if (objective.IsUidValid()) 
				val = Objectives.GetObjective(objective);
            bool result = false;
            // For example, an objective at 3 with GreaterThanOrEqual and value 3 gives true. A
            // comparison value outside the enum leaves the result false.
            switch (comparison)
            {
                case Comparison.Equal:
                    result = (val == value);
                    break;
                case Comparison.NotEqual:
                    result = !(val == value);
                    break;
                case Comparison.GreaterThan:
                    result = (val > value);
                    break;
                case Comparison.LessThan:
                    result = (val < value);
                    break;
                case Comparison.GreaterThanOrEqual:
                    result = (val >= value);
                    break;
                case Comparison.LessThanOrEqual:
                    result = (val <= value);
                    break;
            }
            state = result;
            return result;
        }
    }

    [System.Serializable]
    public class Output
    {
        [ObjectiveDefinitionProperty]
        public int objective;
        public Action action;
        public int value;

        public enum Action
        {
            Increment,
            Decrement,
            Set
        }
    }

    public List<Input> inputs;

    public enum GateType
    {
        AND,
        OR,
        XOR,
        NOT,
        NAND
    }
    public GateType gateType;

    public List<Output> whenTrue;
    public List<Output> whenFalse;


    /// <summary>
    /// The enum values are implicit ints, so reordering the entries changes what serialized
    /// Comparison fields mean.
    /// </summary>
    public enum Comparison
    {
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterThanOrEqual,
        LessThanOrEqual
    }
}
