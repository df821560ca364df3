// Stand-in for the engine (UnityEngine): MonoBehaviour, the base of the scripts: coroutines and Invoke, run by
// EngineHost's frame loop; its messages (Awake, Start, Update...) are found by name.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_OnEnableCalled;
        internal List<Coroutine> m_Coroutines = new List<Coroutine>();
        internal List<EngineHost.InvokeEntry> m_Invokes = new List<EngineHost.InvokeEntry>();

        public bool useGUILayout { get; set; } = true;

        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result;
            if (!EngineHost.CallMethod(this, methodName, value, value != null, out result) || !(result is IEnumerator routine))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return EngineHost.StartCoroutine(this, routine, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_MethodName == methodName) c.Stop();
        }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) if (c.m_Routine == routine) c.Stop();
        }
        public void StopCoroutine(Coroutine routine) => routine?.Stop();
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in m_Coroutines.ToArray()) c.Stop();
        }

        public void Invoke(string methodName, float time) => m_Invokes.Add(new EngineHost.InvokeEntry(methodName, time, -1f));
        public void InvokeRepeating(string methodName, float time, float repeatRate)
            => m_Invokes.Add(new EngineHost.InvokeEntry(methodName, time, repeatRate));
        public void CancelInvoke() => m_Invokes.Clear();
        public void CancelInvoke(string methodName) => m_Invokes.RemoveAll(i => i.MethodName == methodName);
        public bool IsInvoking() => m_Invokes.Count > 0;
        public bool IsInvoking(string methodName) => m_Invokes.Exists(i => i.MethodName == methodName);
    }
}
