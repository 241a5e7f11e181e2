// Stand-in for Unity's coroutine scheduler and its yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal object waitingOn;
        internal float resumeAt;
        internal int yieldedFrame;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) => this.predicate = predicate;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public bool allowSceneActivation = true;
    }

    internal static class Coroutines
    {
        private static readonly List<Coroutine> _running = new List<Coroutine>();

        internal static void Clear() => _running.Clear();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine { owner = owner, routine = routine };
            _running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in _running)
                if (coroutine.owner == (object)owner) coroutine.done = true;
        }

        private static void Step(Coroutine coroutine)
        {
            bool more = false;
            Engine.Guard(() => more = coroutine.routine.MoveNext());
            if (coroutine.done) return;
            if (!more)
            {
                coroutine.done = true;
                foreach (Coroutine waiter in coroutine.waiters.ToList())
                    if (!waiter.done) Step(waiter);
                return;
            }
            object current = coroutine.routine.Current;
            coroutine.waitingOn = current;
            coroutine.yieldedFrame = Engine.FrameCount;
            if (current is WaitForSeconds wait) coroutine.resumeAt = Time.time + wait.seconds;
            else if (current is WaitForSecondsRealtime realtimeWait) coroutine.resumeAt = Time.realtime + realtimeWait.seconds;
            else if (current is Coroutine child && !child.done) child.waiters.Add(coroutine);
        }

        private static bool Ready(Coroutine coroutine) => coroutine.waitingOn switch
        {
            WaitForSeconds => Time.time >= coroutine.resumeAt,
            WaitForSecondsRealtime => Time.realtime >= coroutine.resumeAt,
            WaitUntil until => until.predicate(),
            AsyncOperation operation => operation.isDone,
            Coroutine child => child.done,
            WaitForEndOfFrame => false,
            _ => true,
        };

        /// <summary>Resumes the coroutines whose wait is over: the frame's waits, or those waiting for its end.</summary>
        internal static void Resume(bool endOfFrame)
        {
            foreach (Coroutine coroutine in _running.ToList())
            {
                if (coroutine.done) continue;
                MonoBehaviour owner = coroutine.owner;
                if (owner.destroyed || !owner.gameObject.activeInHierarchy)
                {
                    coroutine.done = true;
                    continue;
                }
                bool ready = false;
                if (endOfFrame) ready = coroutine.waitingOn is WaitForEndOfFrame;
                else if (coroutine.yieldedFrame < Engine.FrameCount) Engine.Guard(() => ready = Ready(coroutine));
                if (ready) Step(coroutine);
            }
            _running.RemoveAll(c => c.done);
        }
    }
}
