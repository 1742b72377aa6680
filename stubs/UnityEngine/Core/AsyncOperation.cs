// Stand-in for UnityEngine.AsyncOperation (Unity engine).

namespace UnityEngine
{
    /// <summary>A scene load or unload that finishes at the start of the next frame.</summary>
    public class AsyncOperation : YieldInstruction
    {
        bool done;

        public bool isDone { get { return done; } }

        internal void Finish()
        {
            done = true;
        }
    }
}
