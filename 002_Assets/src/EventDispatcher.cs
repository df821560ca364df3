/*
 * Routes TUUIEvent objects to handlers registered per event type, through one shared instance
 * created on first use. Each handler is wrapped in a delegate that first checks the Unity object
 * given at registration; once that object is destroyed, the wrapper unregisters the handler
 * instead of calling it. Wrappers for each exact event type are combined in delegates, and
 * delegateLookup maps the caller's handler to its wrapper, so removal and duplicate checks work on
 * the handler the caller holds. DispatchEvent calls the handlers for the event's own type, then by
 * default those for each base type above it, stopping before TUUIEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EventDispatcher {
    public delegate void InternalEventDelegate(TUUIEvent e);
    public delegate void EventDelegate<T>(T e) where T : TUUIEvent;

    /// <summary>
    /// Holds one multicast delegate per exact event type. A key is removed when its last wrapper
    /// goes, so no entry holds null.
    /// </summary>
    private Dictionary<Type, InternalEventDelegate> delegates = new Dictionary<Type, InternalEventDelegate>();
    /// <summary>
    /// Keyed by the caller's handler. Delegate equality compares target and method, so a new
    /// delegate made from the same method on the same object finds the existing entry.
    /// </summary>
    private Dictionary<Delegate, InternalEventDelegate> delegateLookup = new Dictionary<Delegate, InternalEventDelegate>();

    private static EventDispatcher instanceInternal = null;
    public static EventDispatcher instance {
        get {
            // Created on first access; instanceInternal is written nowhere else.
            if (instanceInternal == null) {
                instanceInternal = new EventDispatcher();
            }
            return instanceInternal;
        }
    }

    public void AddEventListener<TEvent> (UnityEngine.Object listener, EventDelegate<TEvent> eventHandler) where TEvent : TUUIEvent {
        UnityEngine.Object obj = listener;
        var del = eventHandler;

        // Unity's == also treats a destroyed object as null, so registering for a destroyed
        // listener throws here too.
        if (obj == null) {
            throw new System.NullReferenceException();
        }

        // Adding a handler that is already registered does nothing; it is never called twice for
        // one dispatch.
        if (delegateLookup.ContainsKey(del)) {
            return;
        }

        var internalDelegate = new InternalEventDelegate((TUUIEvent e) => {
            // Unity's bool conversion is false for a destroyed object, so the wrapper removes
            // itself instead of calling the handler. The cast holds because this wrapper is stored
            // under typeof(TEvent), and dispatch hands it only events of that type or a subclass.
            if (obj) {
                del((TEvent)e);
            } else {
                RemoveEventListener<TEvent>(del);
            }
        });

        delegateLookup[del] = internalDelegate;
        _AddEventListener(typeof(TEvent), internalDelegate);
    }
    /// <summary>
    /// Unlike the generic overload, this one does not null-check receiver; the wrapper calls Equals
    /// on it when an event is dispatched.
    /// </summary>
    public void AddEventListener (UnityEngine.Object receiver, System.Type eventType, InternalEventDelegate listener) {
        InternalEventDelegate internalDelegate;

        UnityEngine.Object eventReceiver = receiver;
        InternalEventDelegate del = listener;
        System.Type type = eventType;

        // The key is the handler alone, so one InternalEventDelegate cannot be registered under
        // two event types; the second call returns here.
        if (delegateLookup.ContainsKey(del)) {
            return;
        }

        internalDelegate = delegate(TUUIEvent e) {
            // Unity's Equals override reports a destroyed object as equal to null, so this is the
            // same liveness test as the generic overload.
            if (!eventReceiver.Equals(null))
            {
                del(e);
            }
            else
            {
                // Removes itself using the type captured at registration, so it reaches the entry
                // it was added to.
                RemoveEventListener(type, del);
            }
        };

        delegateLookup[del] = internalDelegate;
        _AddEventListener(type, internalDelegate);
    }

    private void _AddEventListener(Type type, InternalEventDelegate listener) {
        InternalEventDelegate tempDel;
        if (delegates.TryGetValue(type, out tempDel)) {
            // Combine appends, so handlers for one type run in the order they were registered.
            delegates[type] = tempDel = (InternalEventDelegate)Delegate.Combine(tempDel, listener);
        } else {
            delegates[type] = listener;
        }
    }

    public void RemoveEventListener<TEvent> (EventDelegate<TEvent> eventHandler) where TEvent : TUUIEvent {
        InternalEventDelegate lookup;
        if (delegateLookup.TryGetValue(eventHandler, out lookup)) {
            _RemoveEventListener(typeof(TEvent), lookup);
            delegateLookup.Remove(eventHandler);
        }
    }

    /// <summary>
    /// type must match the type given to AddEventListener, because the wrapper is removed only from
    /// that type's entry.
    /// </summary>
    public void RemoveEventListener(Type type, InternalEventDelegate listener) {
        InternalEventDelegate lookup;
        if (delegateLookup.TryGetValue(listener, out lookup)) {
            _RemoveEventListener(type, lookup);
            delegateLookup.Remove(listener);
        }
    }

    private void _RemoveEventListener(Type type, InternalEventDelegate listener) {
        InternalEventDelegate tempDel;
        if (delegates.TryGetValue(type, out tempDel)) {
            // Subtracting removes the wrapper from the list. A dispatch already running holds its
            // own copy, so a wrapper that removes itself mid-call does not disturb the handlers
            // after it in that call.
            tempDel -= listener;

            if (tempDel == null) {
                delegates.Remove(type);
            } else {
                delegates[type] = tempDel;
            }
        }
    }

    /// <summary>
    /// e must not be null, because its runtime type picks the first entry to call.
    /// </summary>
    public void DispatchEvent(TUUIEvent e, bool includeBaseTypes = true) {
        InternalEventDelegate tempDel;
        Type type = e.GetType();

        if (type == null) {
            return;
        }

        // TryGetValue returns the current delegate, so a handler added during this call is not run
        // until the next dispatch of this type.
        if (delegates.TryGetValue(type, out tempDel)) {
            tempDel(e);
        }

        if (!includeBaseTypes) {
            return;
        }

        type = type.BaseType;

        // IsSubclassOf is false for TUUIEvent itself, so the walk stops below the root. Example:
        // dispatching TUEventToastAchievement runs its own handlers, then those for
        // TUEventToastPopUp; handlers registered for TUUIEvent are not reached.
        while (type != null && type.IsSubclassOf(typeof(TUUIEvent))) {
            if (delegates.TryGetValue(type, out tempDel)) {
                tempDel(e);
            }

            type = type.BaseType;
        }
    }
}
