using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay that shows off a newly made tower type: its name, description and icon appear after an
/// optional delay (the merge animation) and stay for Duration seconds; a camera overlay meanwhile.
/// </summary>
public class OUnlockTurret : OverlayPage
{
    /// <summary>
    /// Keys: Name, Description.
    /// </summary>
    public DynamicTextSet DynamicText;

    public Image Icon;

    /// <summary>
    /// Hidden until the delay has passed.
    /// </summary>
    public GameObject Content;

    public float Duration = 3f;

    private float showTime;

    public void Initialise(ETower tower)
    {
        showTime = Time.time;

        TowerType.DisplayData display = tower.Type.Display;
        DynamicText.SetDynamic("Name", display.Name);
        DynamicText.SetDynamic("Description", display.Description);
        DynamicText.Push();

        if (Icon != null)
            Icon.sprite = display.Icon;
    }

    public void Delay(float delay)
    {
        showTime = Time.time + delay;
    }

    public void Update()
    {
        if (!IsActive)
            return;

        if (Content != null)
            Content.SetActive(Time.time >= showTime);

        if (Time.time - showTime > Duration)
            SendBack();
    }
}
