// Stand-in for Unity's coroutines: Coroutine, the yield instructions and AsyncOperation, and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// Has no isDone or progress, and a coroutine that yields it resumes on the next frame after
    /// Update, like a bare yield, whatever allowSceneActivation holds; in Unity it resumes only
    /// once the operation completes.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        internal string scene;
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal static readonly List<Coroutine> all = new List<Coroutine>();
        internal readonly IEnumerator routine;
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>(); // a yielded IEnumerator runs nested
        internal bool done;
        object wait;
        double until;
        int yieldFrame, yieldPhase;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
            all.Add(this);
            Step();
        }

        void Step()
        {
            while (!done)
            {
                IEnumerator e = stack.Peek();
                bool more;
                try { more = e.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); done = true; return; }
                if (done) return;
                if (!more)
                {
                    stack.Pop();
                    done = stack.Count == 0;
                    continue;
                }
                if (e.Current is IEnumerator inner) { stack.Push(inner); continue; }
                wait = e.Current;
                yieldFrame = Engine.frame;
                yieldPhase = Engine.phase;
                until = wait is WaitForSeconds s ? Time.now + s.seconds : wait is WaitForSecondsRealtime r ? Time.real + r.seconds : 0;
                return;
            }
        }

        // End-of-frame and fixed-step waits resume in their own phase; the rest after Update, from the next frame on.
        bool Ready(int phase)
        {
            bool later = Engine.frame > yieldFrame;
            if (wait is WaitForFixedUpdate) return phase == Engine.FixedPhase && (later || yieldPhase < phase);
            if (wait is WaitForEndOfFrame) return phase == Engine.EndPhase && (later || yieldPhase < phase);
            if (phase != Engine.UpdatePhase || !later) return false;
            return wait switch
            {
                WaitForSeconds _ => Time.now + 1e-9 >= until,
                WaitForSecondsRealtime _ => Time.real + 1e-9 >= until,
                Coroutine c => c.done,
                _ => true
            };
        }

        internal static void Run(int phase)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (!c.owner) c.done = true;
                if (!c.done && c.Ready(phase)) c.Step();
            }
            all.RemoveAll(c => c.done);
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (Coroutine c in all) if (ReferenceEquals(c.owner, owner) && match(c)) c.done = true;
        }
    }
}
