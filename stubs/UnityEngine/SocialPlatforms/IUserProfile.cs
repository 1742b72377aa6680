// Stand-in for UnityEngine.SocialPlatforms.IUserProfile (Unity engine).

namespace UnityEngine.SocialPlatforms
{
    /// <summary>
    /// A player known to a social platform.
    /// </summary>
    public interface IUserProfile
    {
        string userName { get; }
    }
}
