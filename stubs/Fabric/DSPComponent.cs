// Stand-in for the Fabric audio middleware: DSP components. A DSP component adds its effect components
// (the game's own filters) to its object, keeps its parameters and pushes them to the effects on each
// update. Nothing is heard.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    /// <summary>A DSP parameter: a value within [min, max].</summary>
    public class DSPParameter
    {
        private readonly float value;
        public readonly float min;
        public readonly float max;

        public DSPParameter(float value, float min, float max)
        {
            this.min = min;
            this.max = max;
            this.value = Mathf.Clamp(value, min, max);
        }

        public float GetValue()
        {
            return value;
        }

        /// <summary>Always true: the stand-in's parameters take their value at once.</summary>
        public bool HasReachedTarget()
        {
            return true;
        }
    }

    public class DSPComponent : MonoBehaviour
    {
        protected List<Component> _dspInstances = new List<Component>();
        private readonly Dictionary<string, DSPParameter> parameters = new Dictionary<string, DSPParameter>();
        private bool initialised;

        public ObjectType Type { get; set; }

        /// <summary>The type name of the effect components this DSP component adds.</summary>
        public string Name { get; private set; }

        private void Awake()
        {
            if (!initialised)
            {
                initialised = true;
                OnInitialise(true);
            }
        }

        private void Update()
        {
            UpdateParameters();
        }

        public virtual void OnInitialise(bool addMissing)
        {
        }

        /// <summary>Adds an effect component of the named type (a class of this assembly) to this object.</summary>
        protected void OnInitialise(string effectTypeName)
        {
            Name = effectTypeName;
            System.Type type = typeof(DSPComponent).Assembly.GetType(effectTypeName);
            if (type != null && GetComponent(type) == null)
            {
                _dspInstances.Add(gameObject.AddComponent(type));
            }
        }

        protected void AddParameter(string parameterName, DSPParameter parameter)
        {
            parameters[parameterName] = parameter;
        }

        public virtual void UpdateParameters()
        {
        }

        public void RemoveDSPInstance(Component instance)
        {
            _dspInstances.Remove(instance);
        }
    }
}
