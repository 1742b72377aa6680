using UnityEngine;

/// <summary>
/// A speaking character: the name and portrait its speech bubbles show, and the bubble template it
/// uses by default.
/// </summary>
public class DCharacter : ScriptableObject
{
    public string Name;
    public Sprite Portrait;
    public SpeechBubble DefaultTemplate;
}
