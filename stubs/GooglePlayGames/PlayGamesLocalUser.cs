// Stand-in for Google Play Games plugin for Unity (0.10): PlayGamesLocalUser, the platform's localUser.
using System;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    /// <summary>
    /// The player on this device; signing in makes them the machine's local user.
    /// </summary>
    internal class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; set; }

        public string userName
        {
            get { return authenticated ? Environment.UserName : string.Empty; }
        }
    }
}
