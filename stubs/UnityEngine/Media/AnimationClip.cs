// Stand-in for UnityEngine.AnimationClip (Unity engine).
namespace UnityEngine
{
    /// <summary>An animation's clip; the stand-in keeps only its name and length.</summary>
    public class AnimationClip : Object
    {
        internal float lengthValue;

        public float length { get { return lengthValue; } }
    }
}
