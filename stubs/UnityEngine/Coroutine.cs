// Stand-in for the engine (UnityEngine): Coroutine and the things a coroutine can yield (YieldInstruction,
// WaitForSeconds, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction); EngineHost steps them each frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    // A running coroutine: a stack of iterators (a yielded IEnumerator runs nested) and what the top one waits for.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        internal readonly string m_MethodName;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Waiting;
        internal int m_WaitFrame;
        internal float m_ResumeTime;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal void Stop()
        {
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        internal void Advance()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0) { Stop(); return; }
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); Stop(); return; }
                if (m_Done) return;
                if (!more) { m_Stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { m_Stack.Push(nested); continue; }
                m_Waiting = y;
                m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds w) m_ResumeTime = Time.time + w.m_Seconds;
                return;
            }
        }

        // Whether what it waits for has come (the end-of-frame wait is handled at the end of the frame).
        internal bool Ready()
        {
            if (Time.frameCount <= m_WaitFrame) return false;
            switch (m_Waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= m_ResumeTime;
                case WaitForEndOfFrame _: return false;
                case Coroutine c: return c.m_Done;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                default: return true;
            }
        }
    }
}
