// Stand-in for the Fabric audio middleware: the component tree (FabricComponent), its instances' status,
// fades and volumes. Nothing is heard; play, stop, pause and fades change the status and the fade
// parameters that the game's components read back. Built into Assembly-CSharp, because the game's own
// files declare part of Fabric (ComponentInstance and its subclasses, the Fabric.* enums).
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

namespace Fabric
{
    /// <summary>
    /// Each FabricComponent keeps its instances in currentInstances. Top-level instances have no
    /// parentInstance. Child instances sit in their parent's childInstances at the same index as
    /// their component in _components, which Initialise fills once from the direct child objects.
    /// PlayInternal marks an instance Playing and, unless told not to, makes or reuses an instance
    /// of each child component through GetChildInstance and plays it with no fade; StopInternal
    /// walks the same slots downward to stop them. Fades are InterpolatedParameter values timed by
    /// FabricTimer, one Stopwatch for the whole process counting in seconds, so a fade's progress
    /// depends only on elapsed time and not on frame updates. Pause, StopInternal and FinishPlaying
    /// work out the component's active flag again from the status of all its instances, while
    /// PlayInternal sets it directly. UpdateInternal multiplies volumes down the tree through
    /// UpdateContext without changing any instance.
    /// </summary>
    public enum ComponentStatus
    {
        Stopped,
        Playing,
        Paused
    }

    public enum EventResult
    {
        NotHandled,
        Handled
    }

    /// <summary>What a component passes down to its children on each update: the volume so far.</summary>
    public class UpdateContext
    {
        public float _volume = 1f;

        public void Reset()
        {
            _volume = 1f;
        }
    }

    /// <summary>The clock that fades run on, in seconds.</summary>
    public static class FabricTimer
    {
        private static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float Get()
        {
            return (float)clock.Elapsed.TotalSeconds;
        }
    }

    /// <summary>A value moving from where it is to a target over a time, shaped by a curve exponent.</summary>
    public class InterpolatedParameter
    {
        private float from;
        private float target;
        private float startTime;
        private float duration;
        private float curve = 0.5f;

        public InterpolatedParameter(float value)
        {
            from = value;
            target = value;
        }

        public void SetTarget(float currentTime, float targetValue, float time, float curveValue)
        {
            from = GetValue(currentTime);
            target = targetValue;
            startTime = currentTime;
            duration = time;
            curve = curveValue;
        }

        public float GetValue(float currentTime)
        {
            if (duration <= 0f || currentTime >= startTime + duration)
            {
                return target;
            }
            float t = Mathf.Clamp01((currentTime - startTime) / duration);
            // A curve of 0.5 is a straight line; below bends towards the start, above towards the end.
            float shaped = Mathf.Pow(t, curve <= 0f ? 1f : curve * 2f);
            return from + (target - from) * shaped;
        }

        public float GetTarget()
        {
            return target;
        }

        public bool HasReachedTarget()
        {
            return duration <= 0f || FabricTimer.Get() >= startTime + duration;
        }
    }

    /// <summary>Times a component's update (Begin/End), for the profiling views.</summary>
    public class ComponentProfiler
    {
        private readonly Stopwatch watch = new Stopwatch();

        public double LastMilliseconds { get; private set; }

        public void Begin()
        {
            watch.Restart();
        }

        public void End()
        {
            watch.Stop();
            LastMilliseconds = watch.Elapsed.TotalMilliseconds;
        }
    }

    public class FabricComponent : MonoBehaviour
    {
        public enum PlayMode
        {
            RandomNoRepeat,
            RandomWeighted
        }

        public float _volume = 1f;
        public float _pitch = 1f;
        public int _priority;
        public float _fadeInTime;
        public float _fadeInCurve = 0.5f;
        public float _fadeOutTime;
        public float _fadeOutCurve = 0.5f;

        public FabricComponent _parentComponent;
        public List<FabricComponent> _components = new List<FabricComponent>();
        public List<ComponentInstance> currentInstances = new List<ComponentInstance>();

        protected System.Random _random = new System.Random();
        protected bool _isComponentActive;
        protected UpdateContext nonInstanceUpdateContext = new UpdateContext();
        protected ComponentProfiler profiler = new ComponentProfiler();

        private bool initialised;

        public float Volume { get { return _volume; } set { _volume = value; } }

        public float FadeInTime { get { return _fadeInTime; } set { _fadeInTime = value; } }

        public float FadeInCurve { get { return _fadeInCurve; } set { _fadeInCurve = value; } }

        public float FadeOutTime { get { return _fadeOutTime; } set { _fadeOutTime = value; } }

        public float FadeOutCurve { get { return _fadeOutCurve; } set { _fadeOutCurve = value; } }

        public int Priority { get { return _priority; } set { _priority = value; } }

        private void Awake()
        {
            Initialise();
        }

        /// <summary>Collects the child components (those on the direct children) once, then OnInitialise.</summary>
        internal void Initialise()
        {
            if (initialised)
            {
                return;
            }
            initialised = true;
            RefreshChildComponents();
            OnInitialise(false);
        }

        internal void RefreshChildComponents()
        {
            _components.Clear();
            for (int i = 0; i < transform.childCount; i++)
            {
                FabricComponent child = transform.GetChild(i).GetComponent<FabricComponent>();
                if (child != null)
                {
                    child._parentComponent = this;
                    _components.Add(child);
                }
            }
        }

        protected virtual void OnInitialise(bool inspectorCalled = false)
        {
        }

        public FabricComponent[] GetChildComponents()
        {
            return _components.ToArray();
        }

        protected virtual ComponentInstance NewInstance()
        {
            ComponentInstance instance = new ComponentInstance();
            InitBaseInstance(instance);
            return instance;
        }

        protected void InitBaseInstance(ComponentInstance instance)
        {
            instance._transform = transform;
            instance.childInstances = new ComponentInstance[_components.Count];
        }

        private ComponentInstance CreateInstance(ComponentInstance parent, GameObject parentGameObject)
        {
            ComponentInstance instance = NewInstance();
            instance.parentInstance = parent;
            instance._parentGameObject = parentGameObject;
            currentInstances.Add(instance);
            return instance;
        }

        /// <summary>The instance of child that belongs to parent; made when asked to and missing.</summary>
        public ComponentInstance GetChildInstance(ComponentInstance parent, FabricComponent child, bool create)
        {
            int index = _components.IndexOf(child);
            if (parent == null || index < 0)
            {
                return null;
            }
            if (parent.childInstances == null || parent.childInstances.Length < _components.Count)
            {
                ComponentInstance[] grown = new ComponentInstance[_components.Count];
                if (parent.childInstances != null)
                {
                    parent.childInstances.CopyTo(grown, 0);
                }
                parent.childInstances = grown;
            }
            if (parent.childInstances[index] == null && create)
            {
                ComponentInstance instance = child.CreateInstance(parent, parent._parentGameObject);
                instance.indexInParentInstance = index;
                parent.childInstances[index] = instance;
            }
            return parent.childInstances[index];
        }

        /// <summary>Plays a new instance of this component for the given object.</summary>
        public void Play(GameObject parentGameObject)
        {
            PlayInternal(CreateInstance(null, parentGameObject), _fadeInTime, _fadeInCurve, false);
        }

        internal ComponentInstance NewRootInstance(GameObject parentGameObject)
        {
            return CreateInstance(null, parentGameObject);
        }

        /// <summary>Starts the instance (fading in over fadeInTime); the children too unless dontPlayComponents.</summary>
        internal virtual void PlayInternal(ComponentInstance instance, float fadeInTime, float fadeInCurve, bool dontPlayComponents)
        {
            SetComponentActive(true);
            instance._componentStatus = ComponentStatus.Playing;
            instance._triggerTime = FabricTimer.Get();
            if (fadeInTime > 0f)
            {
                instance._fadeParameter = new InterpolatedParameter(0f);
            }
            instance._fadeParameter.SetTarget(FabricTimer.Get(), 1f, fadeInTime, fadeInCurve);
            if (!dontPlayComponents)
            {
                foreach (FabricComponent child in _components)
                {
                    child.PlayInternal(GetChildInstance(instance, child, true), 0f, 0.5f, false);
                }
            }
        }

        /// <summary>Stops the instance and its children; a fade-out only moves the fade parameter down.</summary>
        internal virtual void StopInternal(ComponentInstance instance, bool stopNow, float fadeOutTime, float fadeOutCurve, double dspTimeOffset = 0)
        {
            if (instance == null)
            {
                return;
            }
            instance._fadeParameter.SetTarget(FabricTimer.Get(), 0f, stopNow ? 0f : fadeOutTime, fadeOutCurve);
            instance._componentStatus = ComponentStatus.Stopped;
            if (instance.childInstances != null)
            {
                for (int i = 0; i < instance.childInstances.Length && i < _components.Count; i++)
                {
                    if (instance.childInstances[i] != null)
                    {
                        _components[i].StopInternal(instance.childInstances[i], stopNow, fadeOutTime, fadeOutCurve, dspTimeOffset);
                    }
                }
            }
            UpdateActive();
        }

        /// <summary>Called when an instance has played to its end.</summary>
        protected virtual void FinishPlaying(ComponentInstance instance, double dspFadeInTimeRemaining)
        {
            instance._componentStatus = ComponentStatus.Stopped;
            UpdateActive();
        }

        public virtual void Pause(ComponentInstance instance, bool pause)
        {
            // A null instance pauses or resumes every instance of the component.
            foreach (ComponentInstance each in instance == null ? currentInstances.ToArray() : new[] { instance })
            {
                if (pause && each._componentStatus == ComponentStatus.Playing)
                {
                    each._componentStatus = ComponentStatus.Paused;
                }
                else if (!pause && each._componentStatus == ComponentStatus.Paused)
                {
                    each._componentStatus = ComponentStatus.Playing;
                }
            }
            UpdateActive();
        }

        /// <summary>Stops one instance with the component's fade-out, or every top-level instance when it is null.</summary>
        public void Stop(ComponentInstance instance)
        {
            if (instance == null)
            {
                Stop();
                return;
            }
            StopInternal(instance, false, _fadeOutTime, _fadeOutCurve);
        }

        public void Stop()
        {
            foreach (ComponentInstance instance in currentInstances.ToArray())
            {
                if (instance.parentInstance == null)
                {
                    StopInternal(instance, false, _fadeOutTime, _fadeOutCurve);
                }
            }
        }

        /// <summary>As Stop(instance); stopNow skips the fade-out.</summary>
        public void Stop(ComponentInstance instance, bool stopNow)
        {
            foreach (ComponentInstance each in instance == null ? currentInstances.ToArray() : new[] { instance })
            {
                if (instance != null || each.parentInstance == null)
                {
                    StopInternal(each, stopNow, _fadeOutTime, _fadeOutCurve);
                }
            }
        }

        public void FadeOut(float time, float curve)
        {
            foreach (ComponentInstance instance in currentInstances)
            {
                instance._fadeParameter.SetTarget(FabricTimer.Get(), 0f, time, curve);
            }
        }

        public void FadeIn(float time, float curve)
        {
            foreach (ComponentInstance instance in currentInstances)
            {
                instance._fadeParameter.SetTarget(FabricTimer.Get(), 1f, time, curve);
            }
        }

        public virtual bool IsPlaying(ComponentInstance instance)
        {
            return instance != null && instance._componentStatus == ComponentStatus.Playing;
        }

        public virtual bool IsComponentActive()
        {
            return _isComponentActive;
        }

        public void SetComponentActive(bool active)
        {
            _isComponentActive = active;
        }

        private void UpdateActive()
        {
            bool active = false;
            foreach (ComponentInstance instance in currentInstances)
            {
                active |= instance._componentStatus != ComponentStatus.Stopped;
            }
            SetComponentActive(active);
        }

        /// <summary>The master volume over the whole tree (no master fader is set in the stand-in).</summary>
        public float GetMasterVolume()
        {
            return 1f;
        }

        protected void UpdateProperties(UpdateContext context)
        {
            nonInstanceUpdateContext._volume = (context != null ? context._volume : 1f) * _volume;
        }

        /// <summary>Updates this component from its parent's context, then its children from its own.</summary>
        public virtual bool UpdateInternal(UpdateContext context)
        {
            UpdateProperties(context);
            foreach (FabricComponent child in _components)
            {
                child.UpdateInternal(nonInstanceUpdateContext);
            }
            return IsComponentActive();
        }

        /// <summary>The update a root component gets from the FabricManager each frame.</summary>
        public virtual bool UpdateInternal(FabricManager manager)
        {
            return UpdateInternal(new UpdateContext());
        }

        protected virtual void Reset(ComponentInstance instance)
        {
            instance._componentStatus = ComponentStatus.Stopped;
            instance._fadeParameter = new InterpolatedParameter(1f);
        }

        /// <summary>Stops and forgets every instance.</summary>
        public virtual void Destroy()
        {
            foreach (ComponentInstance instance in currentInstances.ToArray())
            {
                StopInternal(instance, true, 0f, 0.5f);
                Reset(instance);
            }
            currentInstances.Clear();
            SetComponentActive(false);
        }

        /// <summary>Carries out an event's action on one instance.</summary>
        public virtual EventResult OnProcessEvent(Event eventRef, ComponentInstance endPoint)
        {
            switch (eventRef.EventAction)
            {
            case ActionType.PlaySound:
                PlayInternal(endPoint, _fadeInTime, _fadeInCurve, false);
                return EventResult.Handled;
            case ActionType.StopSound:
                StopInternal(endPoint, false, _fadeOutTime, _fadeOutCurve);
                return EventResult.Handled;
            case ActionType.PauseSound:
                Pause(endPoint, true);
                return EventResult.Handled;
            case ActionType.UnpauseSound:
                Pause(endPoint, false);
                return EventResult.Handled;
            case ActionType.SetVolume:
                _volume = System.Convert.ToSingle(eventRef._parameter);
                return EventResult.Handled;
            case ActionType.SetPitch:
                _pitch = System.Convert.ToSingle(eventRef._parameter);
                return EventResult.Handled;
            default:
                return EventResult.NotHandled;
            }
        }
    }

    /// <summary>The intro/loop/outro component; the game's instances name its stages.</summary>
    public class IntroLoopOutroComponent : FabricComponent
    {
        public enum Stage
        {
            Intro,
            Loop,
            Outro
        }
    }
}
