using System;
using UnityEngine;

/// <summary>
/// The conversations of one prestige loop: those triggered as the tower level rises, and those for
/// the start of the game, the tavern visit and either side of a prestige.
/// </summary>
public class CONV_Loop : ScriptableObject
{
    /// <summary>
    /// A conversation that plays once the tower level reaches RequiredTower.
    /// </summary>
    [Serializable]
    public struct Trigger
    {
        /// <summary>
        /// Tower level (fractional, as Game.ComputeLevelStats gives it) at which it plays.
        /// </summary>
        public float RequiredTower;
        public Conversation Conversation;
    }

    public Trigger[] Triggers = new Trigger[0];
    public Conversation GameStart;
    public Conversation TavernVisit;
    public Conversation PrestigeBegin;
    public Conversation PrestigeEnd;
}
