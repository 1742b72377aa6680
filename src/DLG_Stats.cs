/*
 * Statistics panel that rewrites its texts every frame from Game.Instance.Stats: the current and
 * fastest prestige times go to two Text fields, and running totals for both resources, merges,
 * buys, active play time and prestiges go to named DynamicTextSet slots that are pushed together
 * at the end.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DLG_Stats : DialogBox
{
    public DynamicTextSet DynamicText;
    public Text TXT_CurrentPrestige;
    public Text TXT_FastestPrestige;

    public Game Game { get { return Game.Instance; } }

    public void Awake()
    {
        DynamicText.Initialise();
        base.Awake();
    }
    public void Update()
    {
        if(TXT_FastestPrestige != null)
        {
            // Before the first prestige there is no fastest time, so the running time since the
            // start is shown instead at half alpha; after that, the recorded fastest time is shown
            // at full alpha.
            var d = Game.Stats.PrestigeCount == 0 ? Game.Stats.TimeSincePrestige : Game.Stats.FastestPrestige;
            TXT_FastestPrestige.text = UIGame.StringifyTime(d, UIGame.TimeFormat.SmallSecondsPlus);
            TXT_FastestPrestige.color = TXT_FastestPrestige.color.SetA(Game.Stats.PrestigeCount == 0 ? 0.5f : 1f);
        }
        if (TXT_CurrentPrestige != null)
        {
            TXT_CurrentPrestige.text = UIGame.StringifyTime(Game.Stats.TimeSincePrestige, UIGame.TimeFormat.SmallSecondsPlus);
        }

        DynamicText.SetDynamic("TR0", UIGame.StringifyValue(Game.Stats.GetStat(GameStats.StatTypes.Resource1, GameStats.StatScopes.Total), false));
        DynamicText.SetDynamic("TR1", UIGame.StringifyValue(Game.Stats.GetStat(GameStats.StatTypes.Resource2, GameStats.StatScopes.Total), false));
        DynamicText.SetDynamic("TMerge", UIGame.StringifyValue(Game.Stats.GetStat(GameStats.StatTypes.Merges, GameStats.StatScopes.Total), false));
        DynamicText.SetDynamic("TBuys", UIGame.StringifyValue(Game.Stats.GetStat(GameStats.StatTypes.TotalBuys, GameStats.StatScopes.Total), false));
        DynamicText.SetDynamic("ActiveGameTime", UIGame.StringifyTime(Game.Stats.ActiveGameTime));
        DynamicText.SetDynamic("PrestigeCount", UIGame.StringifyValue(Game.Stats.GetStat(GameStats.StatTypes.Prestieges, GameStats.StatScopes.Total), false));
        DynamicText.Push();
    }
}
