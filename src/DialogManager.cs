using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs the speech bubbles of conversations: BeginSpeech shows a line in a copy of a bubble
/// template, and the returned SpeechInstance tells whether that line is still up.
/// </summary>
public class DialogManager : MonoBehaviour
{
    /// <summary>
    /// Bubble templates; the first is used when neither the conversation nor the speaker names one.
    /// </summary>
    public SpeechBubble[] Templates;
    /// <summary>
    /// Parent of the bubbles; this object when null.
    /// </summary>
    public Transform Container;

    private List<SpeechBubble> bubbles = new List<SpeechBubble>();

    /// <summary>
    /// One spoken line; a default value is a line that is not up.
    /// </summary>
    public struct SpeechInstance
    {
        public SpeechBubble Bubble;

        public SpeechInstance(SpeechBubble bubble)
        {
            Bubble = bubble;
        }

        /// <summary>
        /// True from BeginSpeech (including its delay) until the bubble is tapped away or
        /// cancelled.
        /// </summary>
        public bool IsActive { get { return Bubble != null && Bubble.IsOpen; } }

        /// <summary>
        /// Seconds since the bubble appeared (negative during its delay).
        /// </summary>
        public float TimeSinceActive { get { return Bubble != null ? Time.time - Bubble.ShowTime : 0f; } }
    }

    /// <summary>
    /// Shows text from the speaker after delay (negative: at once, and not skippable); exclusive
    /// closes the lines already up first.
    /// </summary>
    public SpeechInstance BeginSpeech(ConversationData.Speaker speaker, SpeechBubble template, string text, float delay, bool exclusive)
    {
        if (exclusive)
        {
            CancelSpeech(false);
        }

        var bubble = Instantiate(template, Container != null ? Container : transform);
        bubble.name = template.name;
        bubble.Initialise(speaker.Character, text, delay);
        bubbles.Add(bubble);
        return new SpeechInstance(bubble);
    }

    public void CancelSpeech(SpeechInstance speech)
    {
        if (speech.Bubble != null)
        {
            speech.Bubble.Close(false);
        }
    }

    /// <summary>
    /// Closes every line; immediate removes the bubbles without their closing pop.
    /// </summary>
    public void CancelSpeech(bool immediate)
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            if (bubbles[i] != null)
            {
                bubbles[i].Close(immediate);
            }
        }
    }

    public void Update()
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            var bubble = bubbles[i];
            if (bubble == null)
            {
                bubbles.RemoveAt(i--);
                continue;
            }
            // Delayed lines come up when their time has come.
            if (bubble.IsOpen && !bubble.gameObject.activeSelf && Time.time >= bubble.ShowTime)
            {
                bubble.gameObject.SetActive(true);
            }
        }
    }
}
