using System;
using UnityEngine.StandIn;

/// <summary>
/// The start: registers the scenes with the stand-in engine in build order and runs the player.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Player.Run(Console.In);
    }
}
