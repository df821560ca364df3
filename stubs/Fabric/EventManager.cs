// Stand-in for the Fabric audio middleware: events and their posting. EventManager hands each posted event
// to the components whose EventListener listens for its name (a play makes a new instance for the posting
// object, the other actions go to that object's instances); it keeps the parameters set on it. Nothing is
// heard. Built into Assembly-CSharp with the rest of the Fabric stand-in.
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    /// <summary>One posted event: its name, action, parameter and the object it is for.</summary>
    public class Event
    {
        public string _eventName;
        public ActionType EventAction;
        public object _parameter;
        public GameObject parentGameObject;
        public bool requireParentGameObjectMatch;
        public InitialiseParameters _initialiseParameters;
    }

    /// <summary>Options a play is started with.</summary>
    public class InitialiseParameters
    {
        public class Parameter<T>
        {
            private T value;

            public bool HasValue { get; private set; }

            public T Value
            {
                get { return value; }
                set { this.value = value; HasValue = true; }
            }
        }

        public Parameter<bool> _importantToPlayer = new Parameter<bool>();
    }

    /// <summary>The parameter of a SwitchPreset action: the mixer preset to switch to.</summary>
    public class SwitchPresetData
    {
        public string _targetPreset;
    }

    /// <summary>The parameter of a SetDSPParameter action.</summary>
    public class DSPParameterData
    {
    }

    /// <summary>How a sound is placed: flat (2D) or in the world (3D).</summary>
    public enum SpatialBlendMode
    {
        SpatialBlend2D,
        SpatialBlend3D
    }

    /// <summary>The outcome of processing an event (named by the game's event-manager interface).</summary>
    public class Cqcb
    {
    }

    /// <summary>Marks the FabricComponent on its object as the one that plays the named event.</summary>
    public class EventListener : MonoBehaviour
    {
        public string _eventName;

        private void OnEnable()
        {
            EventManager.listeners.Add(this);
        }

        private void OnDisable()
        {
            EventManager.listeners.Remove(this);
        }
    }

    /// <summary>Posts its event for its own object when told to.</summary>
    public class EventTrigger : MonoBehaviour
    {
        public string _eventName;
        public ActionType _eventAction = ActionType.PlaySound;

        public void PostEvent()
        {
            if (EventManager.Instance != null)
            {
                EventManager.Instance.PostEvent(_eventName, _eventAction, null, gameObject);
            }
        }
    }

    public class EventManager : MonoBehaviour
    {
        internal static readonly List<EventListener> listeners = new List<EventListener>();

        public static EventManager Instance { get; private set; }

        /// <summary>The names of the events the project defines.</summary>
        public List<string> _eventList = new List<string>();

        private readonly Queue<Event> deferred = new Queue<Event>();
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        private void Update()
        {
            while (deferred.Count > 0)
            {
                Process(deferred.Dequeue());
            }
        }

        /// <summary>True when some listener's component took the event (or, deferred, when it was queued).</summary>
        public bool PostEvent(Event e, bool defer = false)
        {
            if (e == null || string.IsNullOrEmpty(e._eventName))
            {
                return false;
            }
            if (defer)
            {
                deferred.Enqueue(new Event
                {
                    _eventName = e._eventName,
                    EventAction = e.EventAction,
                    _parameter = e._parameter,
                    parentGameObject = e.parentGameObject,
                    requireParentGameObjectMatch = e.requireParentGameObjectMatch,
                    _initialiseParameters = e._initialiseParameters
                });
                return true;
            }
            return Process(e);
        }

        public bool PostEvent(string eventName) => PostEvent(eventName, ActionType.PlaySound);

        public bool PostEvent(string eventName, GameObject parentGameObject, InitialiseParameters initParams = null)
        {
            return PostEvent(eventName, ActionType.PlaySound, null, parentGameObject, initParams);
        }

        public bool PostEvent(string eventName, ActionType action, GameObject parentGameObject = null)
        {
            return PostEvent(eventName, action, null, parentGameObject);
        }

        public bool PostEvent(string eventName, ActionType action, object parameter)
        {
            return PostEvent(eventName, action, parameter, null);
        }

        public bool PostEvent(string eventName, ActionType action, object parameter, GameObject parentGameObject, InitialiseParameters initParams = null, bool defer = false)
        {
            return PostEvent(new Event
            {
                _eventName = eventName,
                EventAction = action,
                _parameter = parameter,
                parentGameObject = parentGameObject,
                _initialiseParameters = initParams
            }, defer);
        }

        /// <summary>Keeps the value of a named parameter of an event (per object).</summary>
        public void SetParameter(string eventName, string parameterName, float value, GameObject parentGameObject = null)
        {
            parameters[ParameterKey(eventName, parameterName, parentGameObject)] = value;
        }

        private static string ParameterKey(string eventName, string parameterName, GameObject parentGameObject)
        {
            return eventName + "/" + parameterName + "/" + (parentGameObject != null ? parentGameObject.GetInstanceID() : 0);
        }

        /// <summary>True while an instance of the event plays for the object (for any object when null).</summary>
        public bool IsEventActive(string eventName, GameObject parentGameObject)
        {
            foreach (FabricComponent component in ComponentsFor(eventName))
            {
                foreach (ComponentInstance instance in component.currentInstances)
                {
                    if (instance.parentInstance == null && component.IsPlaying(instance)
                        && (parentGameObject == null || instance._parentGameObject == parentGameObject))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private static List<FabricComponent> ComponentsFor(string eventName)
        {
            List<FabricComponent> found = new List<FabricComponent>();
            foreach (EventListener listener in listeners)
            {
                FabricComponent component = listener != null && listener._eventName == eventName ? listener.GetComponent<FabricComponent>() : null;
                if (component != null && !found.Contains(component))
                {
                    found.Add(component);
                }
            }
            return found;
        }

        private bool Process(Event e)
        {
            bool handled = false;
            foreach (FabricComponent component in ComponentsFor(e._eventName))
            {
                component.Initialise();
                if (e.EventAction == ActionType.PlaySound)
                {
                    ComponentInstance instance = component.NewRootInstance(e.parentGameObject);
                    instance._initialiseParameters = e._initialiseParameters;
                    handled |= component.OnProcessEvent(e, instance) == EventResult.Handled;
                    continue;
                }
                foreach (ComponentInstance instance in component.currentInstances.ToArray())
                {
                    if (instance.parentInstance != null)
                    {
                        continue;
                    }
                    if ((e.requireParentGameObjectMatch || e.EventAction == ActionType.StopSound) && e.parentGameObject != null
                        && instance._parentGameObject != e.parentGameObject)
                    {
                        continue;
                    }
                    handled |= component.OnProcessEvent(e, instance) == EventResult.Handled;
                }
            }
            return handled;
        }
    }
}
