using System;
using UnityEngine;

/// <summary>
/// Moves the game to another world behind a fade: the screen fades to black over FadeTime, the
/// world is switched halfway through HoldTime, and it fades back in. It blocks its manager and
/// counts as a camera overlay while it runs.
/// </summary>
public class Sequence_TavernTransition : OverlayPage
{
    /// <summary>
    /// The screen tint the fade is drawn on; without it the switch happens unseen.
    /// </summary>
    public ColourStack Fade;

    public float FadeTime = 0.4f;

    public float HoldTime = 0.2f;

    [NonSerialized]
    public World Target;

    private bool switched = true;

    public float TotalTime { get { return FadeTime * 2f + HoldTime; } }

    public override bool IsBlocking { get { return IsActive && TimeSinceActivation < TotalTime; } }

    public void Initialise(World world)
    {
        Target = world;
        switched = false;
    }

    public override void Activate()
    {
        base.Activate();
        if (Fade != null)
            Fade.AddInstance(Color.black, FadeTime, HoldTime, FadeTime);
    }

    public override void Deactivate()
    {
        // A transition cut short still arrives.
        SwitchWorld();
        base.Deactivate();
    }

    public void Update()
    {
        if (!IsActive)
            return;

        if (TimeSinceActivation >= FadeTime + HoldTime * 0.5f)
            SwitchWorld();

        if (TimeSinceActivation >= TotalTime)
            SendBack();
    }

    private void SwitchWorld()
    {
        if (switched)
            return;
        switched = true;
        Singleton<Game>.Instance.SetWorld(Target);
    }
}
