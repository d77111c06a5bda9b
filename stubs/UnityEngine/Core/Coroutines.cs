// Stand-in for Unity's coroutines and yield instructions (UnityEngine): Coroutine, WaitFor*, CustomYieldInstruction, AsyncOperation, and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator root;
        internal string methodName;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        internal object wait;
        internal int waitFrame;
        internal float until;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    // The extension point for waits: a coroutine yielding one resumes once keepWaiting is false (checked at once, then after each Update).
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float _end = -1f;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (_end < 0f) _end = Time.realtimeSinceStartup + waitTime;
                if (Time.realtimeSinceStartup < _end) return true;
                _end = -1f;
                return false;
            }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> _predicate;
        public WaitWhile(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => _predicate();
    }

    // Finished by whoever runs the work through Complete(); a coroutine yielding it resumes after the Update of a frame where isDone is true.
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> _completed;
        internal float _progress;

        public bool isDone { get; private set; }
        public float progress => isDone ? 1f : _progress;
        /// <summary>
        /// This class only stores priority and allowSceneActivation. In Unity, allowSceneActivation
        /// set to false holds a scene load at 0.9 progress until it is set back to true, and
        /// priority orders queued async operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value?.Invoke(this); else _completed += value; }
            remove { _completed -= value; }
        }

        protected internal void Complete()
        {
            if (isDone) return;
            isDone = true;
            var c = _completed;
            _completed = null;
            try { c?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    internal sealed class InvokeCall
    {
        public MonoBehaviour owner;
        public string name;
        public float at, rate;
        public int frame;
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> All = new List<Coroutine>();
        internal static readonly List<InvokeCall> Invokes = new List<InvokeCall>();

        internal enum Phase { Start, Fixed, Update, EndOfFrame }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, root = routine, methodName = methodName };
            co.stack.Push(routine);
            All.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(Predicate<Coroutine> match)
        {
            foreach (var c in All.ToArray())
                if (!c.done && match(c)) c.done = true;
            All.RemoveAll(c => c.done);
        }

        // Runs the coroutine until its next real wait.
        static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.owner); moved = false; }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    Finish(co);
                    return;
                }
                var y = top.Current;
                if (y is CustomYieldInstruction cy)
                {
                    bool wait;
                    try { wait = cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return; }
                    if (!wait) continue;
                }
                else if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                else if (y is Coroutine child)
                {
                    if (child.done) continue;
                    co.wait = child;
                    child.waiters.Add(co);
                    return;
                }
                co.wait = y;
                bool beforeEof = Engine.InStep && Engine.CurrentPhase < Phase.EndOfFrame;
                co.waitFrame = y is WaitForEndOfFrame && beforeEof ? Time.frameCount
                    : y is WaitForFixedUpdate && Engine.InStep && Engine.CurrentPhase < Phase.Fixed ? Time.frameCount
                    : Time.frameCount + 1;
                if (y is WaitForSeconds ws) co.until = Time.time + ws.seconds;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (var w in co.waiters.ToArray())
                if (!w.done && w.wait == co) { w.wait = null; Advance(w); }
            co.waiters.Clear();
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            if (Time.frameCount < co.waitFrame) return false;
            switch (co.wait)
            {
                case Coroutine _: return false;
                case WaitForEndOfFrame _: return phase == Phase.EndOfFrame;
                case WaitForFixedUpdate _: return phase == Phase.Fixed;
                case WaitForSeconds _: return phase == Phase.Update && Time.time >= co.until;
                case AsyncOperation op: return phase == Phase.Update && op.isDone;
                case CustomYieldInstruction cy:
                    if (phase != Phase.Update) return false;
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, co.owner); Finish(co); return false; }
                default: return phase == Phase.Update;
            }
        }

        internal static void Resume(Phase phase)
        {
            foreach (var co in All.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co, phase)) { co.wait = null; Advance(co); }
            }
            All.RemoveAll(c => c.done);
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate) =>
            Invokes.Add(new InvokeCall { owner = owner, name = name, at = Time.time + time, rate = rate, frame = Time.frameCount + 1 });

        internal static void RunInvokes()
        {
            foreach (var call in Invokes.ToArray())
            {
                if (call.owner == null) { Invokes.Remove(call); continue; }
                if (Time.frameCount < call.frame || Time.time < call.at || !Invokes.Contains(call)) continue;
                if (call.rate > 0f) { call.at += call.rate; call.frame = Time.frameCount + 1; } else Invokes.Remove(call);
                var m = call.owner.GetType().GetMethod(call.name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                if (m == null) { Debug.LogError("Trying to Invoke method: " + call.owner.GetType().Name + "." + call.name + " couldn't be called."); continue; }
                try { m.Invoke(call.owner, null); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException, call.owner); }
            }
        }
    }
}
