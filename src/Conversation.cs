using UnityEngine;

/// <summary>
/// A conversation asset: one or more variants of the same exchange, one of them picked at random
/// each time it is run.
/// </summary>
public class Conversation : ScriptableObject
{
    public ConversationData[] Variants = new ConversationData[0];

    public ConversationData Select()
    {
        return Variants[Random.Range(0, Variants.Length)];
    }
}
