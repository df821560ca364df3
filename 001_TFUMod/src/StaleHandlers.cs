using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TFUMod
{
    // Change handlers hooked to a character can outlive the Unity object they point at. A handler
    // whose Target is a destroyed Unity object is dropped from the character's changeHandlers and
    // overallChangeHandlers, every two seconds, on the client only (DropStaleHandlers).
    public static class StaleHandlers
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        public static void Tick()
        {
            // The 2 s throttle comes before the config read, so DropStaleHandlers is also read at
            // most every 2 s.
            if (off || Config.IsServer || Time.realtimeSinceStartup < next) return;
            next = Time.realtimeSinceStartup + 2f;
            if (!Config.GetBool("DropStaleHandlers", true)) return;
            try
            {
                // the two state types live in the game's assembly and are found by name; if neither
                // has a Character getter, the clean-up switches itself off
                if (!looked)
                {
                    looked = true;
                    Assembly a = typeof(PlayerControl).Assembly;
                    tProxyState = a.GetType("NetworkUserProxyState");
                    tClientState = a.GetType("NetworkUserClientState");
                    // Only a parameterless get_Character counts. If only one of the two types has
                    // it, that type is still swept.
                    if (tProxyState != null) mProxyChar = tProxyState.GetMethod("get_Character", All, null, Type.EmptyTypes, null);
                    if (tClientState != null) mClientChar = tClientState.GetMethod("get_Character", All, null, Type.EmptyTypes, null);
                    if (mProxyChar == null && mClientChar == null)
                    {
                        off = true;
                        Log.Info("Stale handler clean-up: not possible in this game build - off");
                        return;
                    }
                }
                int before = dropped;
                Sweep(tProxyState, mProxyChar);
                Sweep(tClientState, mClientChar);
                // dropped is a running total for the session. It is reported at most once a minute
                // and only when it has grown.
                if (dropped > before && Time.realtimeSinceStartup >= nextReport)
                {
                    nextReport = Time.realtimeSinceStartup + 60f;
                    Log.Info("Dropped " + dropped + " leftover change handler(s) of bots that are gone (they caused the SetLayer errors)");
                }
            }
            catch (Exception e)
            {
                if (errors++ < 3) Log.Error("stale handler clean-up", e);
                // After more than 20 failed passes the clean-up stays off for the session. Only
                // the first 3 failures are logged.
                if (errors > 20) off = true;
            }
        }

        static readonly Dictionary<Type, FieldInfo> containerField = new Dictionary<Type, FieldInfo>();

        // Every state object of the given type in the scene: its character's handlers are cleaned.
        static void Sweep(Type stateType, MethodInfo getChar)
        {
            if (stateType == null || getChar == null) return;
            foreach (UnityEngine.Object so in UnityEngine.Object.FindObjectsOfType(stateType))
            {
                object data = null;
                // A getter that throws skips only that state object.
                try { data = getChar.Invoke(so, null); } catch { }
                if (data != null) Clean(data);
            }
        }

        static bool looked;
        static Type tProxyState, tClientState;
        static MethodInfo mProxyChar, mClientChar;
        static bool off;
        static float next;
        static int dropped, errors;
        static float nextReport;
        // The changeHandlers array and overallChangeHandlers delegate are re-read on every pass,
        // and a pruned value is written back to the place it was read from.
        static void Clean(object data)
        {
            FieldInfo cf;
            Type t = data.GetType();
            // Cached per runtime type, a null included, so types without the field are not
            // searched again.
            if (!containerField.TryGetValue(t, out cf))
            {
                // DeclaredOnly up the base chain finds a private field declared on a base class.
                for (Type at = t; at != null && cf == null; at = at.BaseType)
                    cf = at.GetField("changeHandlers", All | BindingFlags.DeclaredOnly);
                containerField[t] = cf;
            }
            if (cf == null) return;
            object container = cf.GetValue(data);
            if (container == null) return;
            FieldInfo arrField = container.GetType().GetField("changeHandlers", All);
            Array arr = arrField != null ? arrField.GetValue(container) as Array : null;
            if (arr != null)
                for (int i = 0; i < arr.Length; i++)
                {
                    Delegate d = arr.GetValue(i) as Delegate;
                    if (d == null) continue;
                    Delegate kept;
                    // The pruned delegate goes back into the same slot, or null if none of it is
                    // left.
                    if (Prune(d, out kept)) arr.SetValue(kept, i);
                }
            FieldInfo ov = container.GetType().GetField("overallChangeHandlers", All);
            Delegate overall = ov != null ? ov.GetValue(container) as Delegate : null;
            Delegate keptOverall;
            // The pruned delegate, or null, is written back to the container's field.
            if (overall != null && Prune(overall, out keptOverall)) ov.SetValue(container, keptOverall);
        }

        // Drops every handler aimed at a Unity object that has been destroyed; returns whether
        // anything was dropped. Nothing left is kept as null.
        static bool Prune(Delegate d, out Delegate kept)
        {
            kept = d;
            Delegate[] parts = d.GetInvocationList();
            System.Collections.Generic.List<Delegate> keep = null;
            for (int i = 0; i < parts.Length; i++)
            {
                UnityEngine.Object gone = parts[i].Target as UnityEngine.Object;
                // Unity's == reports a destroyed object as null even though the reference is not.
                // The 'is' test separates that from a plain null Target, such as a static
                // method's, which is kept.
                if ((parts[i].Target is UnityEngine.Object) && gone == null)
                {
                    // The list is made only at the first drop, copying the parts before it, so
                    // nothing is allocated when nothing is dropped.
                    if (keep == null) { keep = new System.Collections.Generic.List<Delegate>(); for (int j = 0; j < i; j++) keep.Add(parts[j]); }
                    dropped++;
                }
                else if (keep != null) keep.Add(parts[i]);
            }
            if (keep == null) return false;
            // Combine keeps the remaining handlers in their original order.
            kept = keep.Count == 0 ? null : Delegate.Combine(keep.ToArray());
            return true;
        }
    }
}
