// Stand-in for UnityEngine.Coroutine and the engine's coroutine scheduler (Unity engine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Base of the values a coroutine yields to wait on.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Waits the given seconds of scaled game time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>Waits until the end of the current frame.</summary>
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>A running coroutine; yielding it waits until it finishes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        readonly MonoBehaviour owner;
        readonly IEnumerator root;
        readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object waitOn;
        double resumeAt;
        int lastStepFrame;
        internal bool done;

        Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            // A null routine gives null here without any log. Unity's MonoBehaviour.StartCoroutine
            // throws a NullReferenceException for one.
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine, methodName);
            running.Add(co);
            co.Step();
            return co;
        }

        /// <summary>Stops the coroutines of a behaviour whose GameObject was deactivated or destroyed.</summary>
        internal static void StopAllOf(Component owner)
        {
            foreach (Coroutine co in running)
                if (ReferenceEquals(co.owner, owner))
                    co.done = true;
        }

        void Step()
        {
            lastStepFrame = Time.frameCount;
            waitOn = null;
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, owner);
                    done = true;
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        done = true;
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    stack.Push((IEnumerator)current);
                    continue;
                }
                waitOn = current;
                if (current is WaitForSeconds)
                    resumeAt = Time.timeExact + ((WaitForSeconds)current).seconds;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (waitOn is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame || lastStepFrame >= Time.frameCount)
                return false;
            if (waitOn is WaitForSeconds)
                return Time.timeExact >= resumeAt - 1e-6;
            if (waitOn is Coroutine)
                return ((Coroutine)waitOn).done;
            if (waitOn is AsyncOperation)
                return ((AsyncOperation)waitOn).isDone;
            return true;
        }

        /// <summary>Resumes every coroutine whose wait is over (endOfFrame: those waiting for the frame's end).</summary>
        internal static void RunDue(bool endOfFrame)
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done)
                    continue;
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                if (co.Ready(endOfFrame))
                    co.Step();
            }
            running.RemoveAll(c => c.done);
        }

        internal static void Reset()
        {
            running.Clear();
        }
    }
}
