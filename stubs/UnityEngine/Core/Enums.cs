// Stand-in for small Unity engine enums: SendMessageOptions, RuntimePlatform (Unity engine).

namespace UnityEngine
{
    /// <summary>Whether SendMessage complains when nothing receives it.</summary>
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    /// <summary>The platform the application runs on.</summary>
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }
}
