// Stand-in for UnityEngine.SocialPlatforms.ILocalUser (Unity engine).

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// The player on this device, with their sign-in state.
    /// </summary>
    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
    }
}
