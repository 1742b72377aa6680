using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A speech bubble: as a template it is what DialogManager copies for each line; as a copy it shows
/// the speaker and the line, pops in, closes when tapped (unless the line may not be skipped) or
/// when cancelled, and removes itself once its closing pop has played.
/// </summary>
public class SpeechBubble : MonoBehaviour, IPointerClickHandler
{
    public TMP_Text TXT_Text;
    public TMP_Text TXT_Name;
    public Image IMG_Portrait;
    /// <summary>
    /// Seconds of the opening and closing pop.
    /// </summary>
    public float PopTime = 0.2f;

    private float showTime;
    private bool dismissable;
    private bool closing;
    private float closeTime;

    /// <summary>
    /// Time the bubble appears (after its delay).
    /// </summary>
    public float ShowTime { get { return showTime; } }

    public bool IsOpen { get { return !closing; } }

    /// <summary>
    /// A negative delay shows the line at once and makes it non-skippable: only cancelling closes
    /// it.
    /// </summary>
    public void Initialise(DCharacter character, string text, float delay)
    {
        showTime = Time.time + Mathf.Max(delay, 0f);
        dismissable = delay >= 0f;
        closing = false;

        if (TXT_Text != null)
        {
            TXT_Text.text = text;
        }
        if (TXT_Name != null)
        {
            TXT_Name.text = character != null ? character.Name : string.Empty;
        }
        if (IMG_Portrait != null && character != null)
        {
            IMG_Portrait.sprite = character.Portrait;
        }
        transform.localScale = Vector3.zero;
        gameObject.SetActive(delay <= 0f);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (dismissable && !closing && Time.time >= showTime)
        {
            Close(false);
        }
    }

    public void Close(bool immediate)
    {
        if (immediate || !gameObject.activeInHierarchy)
        {
            closing = true;
            Destroy(gameObject);
            return;
        }
        if (!closing)
        {
            closing = true;
            closeTime = Time.time;
        }
    }

    public void LateUpdate()
    {
        float t;
        if (closing)
        {
            t = PopTime > 0f ? 1f - (Time.time - closeTime) / PopTime : 0f;
            if (t <= 0f)
            {
                Destroy(gameObject);
                return;
            }
        }
        else
        {
            t = PopTime > 0f ? Mathf.Clamp01((Time.time - showTime) / PopTime) : 1f;
        }
        // Eased out: quick at first, settling at full size.
        transform.localScale = Vector3.one * (1f - (1f - t) * (1f - t));
    }
}
