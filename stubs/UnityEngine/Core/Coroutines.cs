// Stand-in for the engine's coroutines and yield instructions: stepped by the frame loop.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    /// <summary>
    /// Yielding this resumes on the next frame step, like a null yield, because Step sets up no
    /// wait for it; Unity resumes it after the next fixed-rate physics step.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;
        public WaitForSeconds(float seconds) { Seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool Done;
        internal bool AtEndOfFrame;
        float waitUntil = -1f;
        Coroutine waitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routine = routine;
            stack.Push(routine);
        }

        internal void Stop() { Done = true; Owner.Coroutines.Remove(this); }

        internal bool Ready(bool endOfFrame)
        {
            if (Done || AtEndOfFrame != endOfFrame) return false;
            if (waitUntil >= 0f && Time.time < waitUntil) return false;
            if (waitFor != null && !waitFor.Done) return false;
            return true;
        }

        // Runs the routine up to its next yield.
        internal void Step()
        {
            waitUntil = -1f;
            waitFor = null;
            AtEndOfFrame = false;
            while (!Done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                // As in the engine, an exception ends the coroutine and is logged.
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds) waitUntil = Time.time + ((WaitForSeconds)current).Seconds;
                else if (current is WaitForEndOfFrame) AtEndOfFrame = true;
                else if (current is Coroutine) waitFor = (Coroutine)current;
                else if (current is IEnumerator) { stack.Push((IEnumerator)current); continue; }
                else if (current is AsyncOperation && !((AsyncOperation)current).isDone) { stack.Push(((AsyncOperation)current).Wait()); continue; }
                return;
            }
        }
    }
}
