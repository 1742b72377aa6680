// Stand-in for UnityEngine.AudioListener (Unity engine).
namespace UnityEngine
{
    /// <summary>The ears of the scene; keeps the global volume.</summary>
    public class AudioListener : Behaviour
    {
    }
}
