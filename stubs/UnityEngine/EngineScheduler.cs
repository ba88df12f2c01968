// Stand-in for the engine's coroutine and Invoke scheduler (internal): what each script waits for, resumed once per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class EngineScheduler
    {
        internal static List<Coroutine> s_coroutines = new List<Coroutine>();
        static List<Invocation> s_invokes = new List<Invocation>();

        class Invocation
        {
            internal MonoBehaviour m_target;
            internal string m_method;
            internal double m_due;
            internal float m_rate;      // <= 0: once
            internal int m_frame;       // frame it was set or last ran
            internal bool m_cancelled;
        }

        // Runs the routine to its next yield; a finished coroutine resumes those waiting for it.
        internal static void Step(Coroutine co)
        {
            while (true)
            {
                co.m_wait = null;
                bool more;
                try
                {
                    more = co.m_routine.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                    more = false;
                }
                if (co.m_done)
                    return;
                if (!more)
                {
                    co.m_done = true;
                    s_coroutines.Remove(co);
                    foreach (Coroutine waiting in s_coroutines.ToArray())
                        if (!waiting.m_done && ReferenceEquals(waiting.m_wait, co))
                            Step(waiting);
                    return;
                }
                object yielded = co.m_routine.Current;
                co.m_wait = yielded;
                co.m_waitFrame = Time.s_frameCount;
                WaitForSeconds seconds = yielded as WaitForSeconds;
                if (seconds != null)
                    co.m_waitUntil = Time.Now + seconds.m_seconds;
                Coroutine other = yielded as Coroutine;
                if (other == null || !other.m_done)
                    return;
            }
        }

        // null or anything else: the next frame; WaitForSeconds: game time; WWW: once done; Coroutine: when it ends.
        static bool Ready(Coroutine co)
        {
            if (Time.s_frameCount <= co.m_waitFrame)
                return false;
            if (co.m_wait is WaitForSeconds)
                return Time.Now >= co.m_waitUntil - 1e-6;
            if (co.m_wait is Coroutine)
                return false;
            // Any other yielded object only waits for a later frame, so a WaitForEndOfFrame would
            // resume in the next frame here, whereas Unity resumes it at the end of the same
            // frame.
            WWW www = co.m_wait as WWW;
            return www == null || www.isDone;
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine co in s_coroutines.ToArray())
                if (!co.m_done && Ready(co))
                    Step(co);
        }

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            Invocation inv = new Invocation();
            inv.m_target = target;
            inv.m_method = method;
            inv.m_due = Time.Now + time;
            inv.m_rate = rate;
            inv.m_frame = Time.s_frameCount;
            s_invokes.Add(inv);
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            foreach (Invocation inv in s_invokes)
                if (ReferenceEquals(inv.m_target, target) && inv.m_method == method)
                    inv.m_cancelled = true;
            s_invokes.RemoveAll(i => i.m_cancelled);
        }

        internal static void RunInvokes()
        {
            foreach (Invocation inv in s_invokes.ToArray())
            {
                if (inv.m_cancelled || Time.s_frameCount <= inv.m_frame || Time.Now < inv.m_due - 1e-6)
                    continue;
                if (inv.m_rate > 0f)
                {
                    inv.m_due += inv.m_rate;
                    inv.m_frame = Time.s_frameCount;
                }
                else
                {
                    inv.m_cancelled = true;
                    s_invokes.Remove(inv);
                }
                if (!Engine.Call(inv.m_target, inv.m_method))
                    Debug.LogError("Trying to Invoke method: " + inv.m_target.GetType().Name + "." + inv.m_method + " couldn't be called.");
            }
        }

        // The script's coroutines and Invokes end (destroyed, or its object deactivated).
        internal static void Kill(MonoBehaviour script)
        {
            foreach (Coroutine co in s_coroutines)
                if (ReferenceEquals(co.m_owner, script))
                    co.m_done = true;
            s_coroutines.RemoveAll(c => c.m_done);
            foreach (Invocation inv in s_invokes)
                if (ReferenceEquals(inv.m_target, script))
                    inv.m_cancelled = true;
            s_invokes.RemoveAll(i => i.m_cancelled);
        }

        internal static void Clear()
        {
            s_coroutines.Clear();
            s_invokes.Clear();
        }
    }
}
