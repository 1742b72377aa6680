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
            Engine.AddInvoke(this, methodName, time);
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Coroutine.Start(this, routine, null);
        }
    }
}
