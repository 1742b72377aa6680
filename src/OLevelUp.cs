using UnityEngine;

/// <summary>
/// Overlay shown when the rank crosses a whole level: it shows the new level and rank name for
/// Duration seconds (or until its button sends it back) and counts as a camera overlay meanwhile.
/// </summary>
public class OLevelUp : OverlayPage
{
    /// <summary>
    /// Keys: Level, Rank.
    /// </summary>
    public DynamicTextSet DynamicText;

    public float Duration = 3f;

    public override void Activate()
    {
        base.Activate();

        RankLevel rank = Singleton<Game>.Instance.Rank;
        DynamicText.SetDynamic("Level", rank.CurrentLevel);
        DynamicText.SetDynamic("Rank", rank.GetRankName());
        DynamicText.Push();
    }

    public void Update()
    {
        if (IsActive && TimeSinceActivation > Duration)
            SendBack();
    }
}
