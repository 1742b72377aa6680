using UnityEngine;

/// <summary>
/// Overlay that carries out a prestige: the loop's prestige-begin conversation plays, then after
/// PrestigeDelay the game prestiges (gems paid, scraps and towers reset), the prestige-end
/// conversation plays and the gained gems show for Duration. It blocks navigation until done.
/// </summary>
public class OPrestige : OverlayPage
{
    /// <summary>
    /// Key: Gems (the gems the prestige paid).
    /// </summary>
    public DynamicTextSet DynamicText;

    public float PrestigeDelay = 1f;

    public float Duration = 3f;

    /// <summary>
    /// 0 before the prestige, 1 after it, 2 when finished.
    /// </summary>
    private int step = 2;

    private float stepTime;

    private Coordinator.ConversationExecution conversation;

    public override bool IsBlocking { get { return IsActive && step < 2; } }

    public override void Activate()
    {
        base.Activate();

        step = 0;
        stepTime = Time.time;
        Game game = Singleton<Game>.Instance;
        // The previewed gems show until the prestige pays them.
        ShowGems(game.GetPrestigeGemConversion(game.Resources[0]));
        conversation = game.Coordinator.NotifyPrestigeBegin();
    }

    public override void Deactivate()
    {
        EndConversation();
        base.Deactivate();
    }

    public void Update()
    {
        if (!IsActive || step >= 2)
            return;

        // Each step waits for its conversation to end, then for its own time.
        if (conversation)
        {
            stepTime = Time.time;
            return;
        }

        if (step == 0)
        {
            if (Time.time - stepTime < PrestigeDelay)
                return;

            Game game = Singleton<Game>.Instance;
            // The gems are worked out before Prestige resets the scraps they come from.
            float gems = game.GetPrestigeGemConversion(game.Resources[0]);
            game.Prestige();

            ShowGems(gems);

            EndConversation();
            conversation = game.Coordinator.NotifyPrestigeEnd();
            step = 1;
            stepTime = Time.time;
        }
        else if (Time.time - stepTime >= Duration)
        {
            EndConversation();
            step = 2;
            SendBack();
        }
    }

    private void ShowGems(float gems)
    {
        DynamicText.SetDynamic("Gems", UIGame.StringifyValue(gems));
        DynamicText.Push();
    }

    private void EndConversation()
    {
        if (conversation != null)
        {
            conversation.Dispose();
            conversation = null;
        }
    }
}
