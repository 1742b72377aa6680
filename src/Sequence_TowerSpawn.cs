using UnityEngine.UI;

/// <summary>
/// Shows the tower a free purchase has just placed (its name and icon) for Duration seconds,
/// blocking its manager and counting as a camera overlay meanwhile.
/// </summary>
public class Sequence_TowerSpawn : OverlayPage
{
    /// <summary>
    /// Key: Name.
    /// </summary>
    public DynamicTextSet DynamicText;

    public Image Icon;

    public float Duration = 2.5f;

    public override bool IsBlocking { get { return IsActive && TimeSinceActivation < Duration; } }

    /// <summary>
    /// Nothing shows when no tower was placed.
    /// </summary>
    public void InitialiseAndShow(ETower tower)
    {
        if (tower == null)
            return;

        DynamicText.SetDynamic("Name", tower.Type.Display.Name);
        DynamicText.Push();
        if (Icon != null)
            Icon.sprite = tower.Type.Display.Icon;

        NavigateToSelf();
    }

    public void Update()
    {
        if (IsActive && TimeSinceActivation >= Duration)
            SendBack();
    }
}
