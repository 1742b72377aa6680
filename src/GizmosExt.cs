using System;
using UnityEngine;

/// <summary>
/// Gizmo helpers.
/// </summary>
public static class GizmosExt
{
    /// <summary>
    /// Sets Gizmos.color for the length of a using block and puts the old colour back.
    /// </summary>
    public struct GizmosColor : IDisposable
    {
        private Color previous;

        public GizmosColor(Color color)
        {
            previous = Gizmos.color;
            Gizmos.color = color;
        }

        public void Dispose()
        {
            Gizmos.color = previous;
        }
    }
}
