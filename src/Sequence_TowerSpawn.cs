using System;
using UnityEngine.UI;

/// <summary>
/// Shows the tower a free purchase has just placed (its name and icon) for Duration seconds,
/// blocking its manager and counting as a camera overlay meanwhile.
/// </summary>
public class Sequence_TowerSpawn : UIPage
{
    /// <summary>
    /// Key: Name.
    /// </summary>
    public DynamicTextSet DynamicText;

    public Image Icon;

    public float Duration = 2.5f;

    [NonSerialized]
    public ETower Tower;

    public override bool IsBlocking { get { return IsActive && TimeSinceActivation < Duration; } }

    /// <summary>
    /// Nothing shows when no tower was placed.
    /// </summary>
    public void InitialiseAndShow(ETower tower)
    {
        if (tower == null)
            return;

        Tower = tower;
        DynamicText.SetDynamic("Name", tower.Type.Display.Name);
        DynamicText.Push();
        if (Icon != null)
            Icon.sprite = tower.Type.Display.Icon;

        NavigateToSelf();
    }

    public override void Activate()
    {
        base.Activate();
        Singleton<Scene>.Instance.CameraManager.NotifyOverlay(this, true);
    }

    public override void Deactivate()
    {
        Singleton<Scene>.Instance.CameraManager.NotifyOverlay(this, false);
        base.Deactivate();
    }

    public void Update()
    {
        if (IsActive && TimeSinceActivation >= Duration)
            SendBack();
    }
}
