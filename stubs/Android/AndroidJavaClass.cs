// Stand-in for UnityEngine.AndroidJavaClass (Unity's Android bridge): a Java class, for its static members.

namespace UnityEngine
{
    /// <summary>
    /// A Java class reached through the bridge; its static calls print like AndroidJavaObject's.
    /// </summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(true, className)
        {
        }
    }
}
