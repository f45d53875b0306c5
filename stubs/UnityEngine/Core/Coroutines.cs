// Stand-in for Unity's coroutine scheduler and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitFor;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    internal static class Coroutines
    {
        internal enum Phase { Update, Fixed, EndOfFrame }

        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static void Clear() { running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, root = routine };
            c.stack.Push(routine);
            running.Add(c);
            Advance(c);
            // A routine done before its first yield gives null; Unity still returns a Coroutine.
            return c.done ? null : c;
        }

        internal static void Stop(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in running.Where(c => c.owner == (object)owner && match(c)).ToList()) Finish(c);
        }

        internal static void StopOn(GameObject go)
        {
            foreach (var c in running.Where(c => c.owner.gameObject == (object)go || !c.owner.gameObject.activeInHierarchy).ToList()) Finish(c);
        }

        static void Finish(Coroutine c) { c.done = true; running.Remove(c); }

        internal static void Run(Phase phase)
        {
            foreach (var c in running.ToList())
                if (!c.done && Ready(c, phase)) Advance(c);
        }

        static bool Ready(Coroutine c, Phase phase)
        {
            switch (c.waitFor)
            {
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= c.resumeTime;
                case Coroutine other: return phase == Phase.Update && other.done;
                case CustomYieldInstruction custom: return phase == Phase.Update && !custom.keepWaiting;
                default: return phase == Phase.Update && Time.frameCount > c.yieldFrame;  // null or a number: the next frame
            }
        }

        static void Advance(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); break; }
                if (!more)
                {
                    c.stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    c.stack.Push(nested);
                    continue;
                }
                c.waitFor = current;
                c.yieldFrame = Time.frameCount;
                if (current is WaitForSeconds wait) c.resumeTime = Time.time + wait.seconds;
                return;
            }
            Finish(c);
        }
    }
}
