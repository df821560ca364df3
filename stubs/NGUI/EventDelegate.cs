// Stand-in for the NGUI toolkit: EventDelegate, the callback lists the widgets fire (onClick,
// onChange, onSubmit, onFinished...). A delegate holds either a callback or a target and the name
// of a parameterless method on it, called by reflection.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    public delegate void Callback();

    private MonoBehaviour mTarget;
    private string mMethodName;
    private Callback mCachedCallback;

    /// <summary>Removed from its list after it has been executed once.</summary>
    internal bool oneShot;

    public EventDelegate(Callback call) { Set(call); }

    public EventDelegate(MonoBehaviour target, string methodName) { Set(target, methodName); }

    internal bool isValid
    {
        get
        {
            if (mCachedCallback != null) return true;
            return (object)mTarget != null && mTarget != null && !string.IsNullOrEmpty(mMethodName);
        }
    }

    private void Set(Callback call)
    {
        mCachedCallback = call;
        mTarget = call != null ? call.Target as MonoBehaviour : null;
        mMethodName = call != null ? call.Method.Name : null;
    }

    private void Set(MonoBehaviour target, string methodName)
    {
        mTarget = target;
        mMethodName = methodName;
        mCachedCallback = null;
    }

    internal bool Execute()
    {
        if (mCachedCallback != null)
        {
            mCachedCallback();
            return true;
        }
        if (!isValid) return false;
        MethodInfo mi = FindMethod(mTarget.GetType(), mMethodName);
        if (mi == null)
        {
            Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType());
            return false;
        }
        mi.Invoke(mTarget, null);
        return true;
    }

    /// <summary>
    /// Only parameterless methods are found, so a target method that takes arguments gives null and
    /// an error log; NGUI's EventDelegate also calls methods with parameters, keeping their values
    /// in the delegate.
    /// </summary>
    private static MethodInfo FindMethod(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public |
                BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (mi != null) return mi;
        }
        return null;
    }

    private bool Matches(Callback call)
    {
        if (call == null) return false;
        if (mCachedCallback != null) return mCachedCallback.Equals(call);
        return ReferenceEquals(mTarget, call.Target) && mMethodName == call.Method.Name;
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        Callback call = obj as Callback;
        if (call != null) return Matches(call);
        EventDelegate del = obj as EventDelegate;
        if (del != null)
        {
            if (ReferenceEquals(this, del)) return true;
            if (mCachedCallback != null && del.mCachedCallback != null) return mCachedCallback.Equals(del.mCachedCallback);
            return ReferenceEquals(mTarget, del.mTarget) && mMethodName == del.mMethodName;
        }
        return false;
    }

    public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

    /// <summary>Runs every delegate of the list (a copy, so handlers may change it); one-shot ones are removed.
    /// A handler that throws is logged and the next one still runs.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        EventDelegate[] copy = list.ToArray();
        for (int i = 0; i < copy.Length; ++i)
        {
            EventDelegate del = copy[i];
            if (del == null) continue;
            // One-shot delegates leave the list before they run in this stub; NGUI's EventDelegate
            // runs them first and removes them afterwards.
            if (del.oneShot) list.Remove(del);
            try
            {
                del.Execute();
            }
            catch (Exception ex)
            {
                TargetInvocationException tie = ex as TargetInvocationException;
                Debug.LogException(tie != null && tie.InnerException != null ? tie.InnerException : ex);
            }
        }
    }

    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate del = list[i];
            if (del != null && del.isValid) return true;
        }
        return false;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate existing = list[i];
            if (existing != null && existing.Matches(callback)) return existing;
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    public static void Add(List<EventDelegate> list, EventDelegate ev) { Add(list, ev, ev != null && ev.oneShot); }

    public static void Add(List<EventDelegate> list, EventDelegate ev, bool oneShot)
    {
        if (list == null || ev == null) return;
        for (int i = 0; i < list.Count; ++i)
        {
            if (ev.Equals(list[i])) return;
        }
        // This stub adds ev itself and sets its oneShot flag; NGUI's EventDelegate adds a new
        // delegate copied from ev.
        ev.oneShot = oneShot;
        list.Add(ev);
    }

    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            EventDelegate del = list[i];
            if (del != null && del.Matches(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(ev))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }
}
