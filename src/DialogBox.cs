using UnityEngine;

/// <summary>
/// A page shown over the game by its DialogBoxManager. Closing leaves it on screen while
/// UpdateAnimation (run every LateUpdate) plays it out, and the animation hides it at the end.
/// </summary>
public class DialogBox : UIPage
{
    public void Show()
    {
        NavigateToSelf();
    }

    public virtual void Hide()
    {
        SendBack();
    }

    public override void Deactivate()
    {
        Deactivate_NoDisable();
    }

    /// <summary>
    /// The default animation: the box grows in over 0.2 s, shrinks out over 0.2 s, then hides.
    /// </summary>
    public virtual void UpdateAnimation()
    {
        float open = IsActive
            ? Easing.PowerOut(0.8f, 1f, 2f, TimeSinceActivation / 0.2f)
            : Easing.PowerIn(1f, 0.8f, 2f, TimeSinceDeactivation / 0.2f);
        transform.localScale = Vector3.one * open;

        if (!IsActive && TimeSinceDeactivation > 0.2f)
        {
            Disable();
        }
    }

    public void LateUpdate()
    {
        UpdateAnimation();
    }
}
