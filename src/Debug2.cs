using UnityEngine;

namespace Fusion.Mosaic
{
    /// <summary>
    /// Logging shorthand for the game's own messages.
    /// </summary>
    public static class Debug2
    {
        public static void Log(string message)
        {
            Debug.Log(message);
        }
    }
}
