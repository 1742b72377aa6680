// Stand-in for UnityEngine.MonoBehaviour (Unity engine).
using System.Collections;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>Base of game scripts: receives the engine's messages, runs Invokes and coroutines.</summary>
    public class MonoBehaviour : Behaviour
    {
        public void Invoke(string methodName, float time)
        {
            Engine.AddInvoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke()
        {
            Engine.CancelInvokes(this, null);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvokes(this, methodName);
        }

        public bool IsInvoking()
        {
            return Engine.IsInvoking(this, null);
        }

        public bool IsInvoking(string methodName)
        {
            return Engine.IsInvoking(this, methodName);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            object result = Messages.Call(this, methodName, value, true);
            IEnumerator routine = result as IEnumerator;
            if (routine == null)
                return null;
            return Coroutine.Start(this, routine, methodName);
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null)
                routine.Stop();
        }

        public void StopCoroutine(IEnumerator routine)
        {
            Coroutine.StopMatching(this, routine, null);
        }

        public void StopCoroutine(string methodName)
        {
            Coroutine.StopMatching(this, null, methodName);
        }

        public void StopAllCoroutines()
        {
            Coroutine.StopMatching(this, null, null);
        }
    }
}
