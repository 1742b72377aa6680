using System;

/// <summary>
/// One telling of a conversation: its lines in order, and the bubble template for all of them
/// (null: each speaker's default). Lines spoken by the Coordinator's internal character are
/// commands and waits, not speech.
/// </summary>
[Serializable]
public class ConversationData
{
    /// <summary>
    /// Who says a line.
    /// </summary>
    [Serializable]
    public struct Speaker
    {
        public DCharacter Character;
    }

    /// <summary>
    /// One line: speech, or a command when the speaker is the internal character.
    /// </summary>
    [Serializable]
    public struct Instance
    {
        public Speaker Character;
        public string Text;
    }

    public Instance[] Instances = new Instance[0];
    public SpeechBubble Template;
}
