/*
 * A prestige confirmation that shows, every frame, the current scrap and how many gems it would
 * convert to. Accepting closes the box and opens the prestige overlay. The box slides in and out
 * by moving its pivot.
 */
using UnityEngine;

public class DLG_Prestige : DLG_MessageBox
{
    public DynamicTextSet DynamicText;

    public DLG_Prestige() : base() { }

    public void Awake()
    {
        base.Awake();
        // DynamicText is initialised here, before Update first writes to it.
        DynamicText.Initialise();
    }

    public void Initialise ()
    {
        base.Initialise("Prestige", "You'll lose everything! But gain gems.");
    }

    public void Update()
    {
        Game game = Singleton<Game>.Instance;
        ResourceItem scrap = game.GetResource(Currency.Standard);
        DynamicText.SetDynamic("Scraps", UIGame.StringifyValue(scrap, false));
        DynamicText.SetDynamic("Gems", UIGame.StringifyValue(Singleton<Game>.Instance.GetPrestigeGemConversion(scrap), false));
        DynamicText.Push();
    }

    public override void UpdateAnimation()
    {
        RectTransform rt = (RectTransform)transform;
        Vector2 pivot = rt.pivot;

        // Opening eases pivot y from 2.5 to 0.5 over 0.8 s. Closing eases it from 0.5 to 2.5 over
        // 0.4 s, after which the box is disabled.
        pivot.y = 0.5f+ // Active to hide
                (IsActive ?   Easing.PowerOut(             // Ease out
                 2f,
                    0f,
                    8f,
                    Mathf2.Unlerp(0f, 0.8f, TimeSinceActivation)
                )
            : Easing.PowerIn(             // Ease in
                 0f,
                    2f,
                    3f,
                    Mathf2.Unlerp(0f, 0.4f, TimeSinceDeactivation)
                ));

        rt.pivot = pivot;

        // Disable if not active and after anim finish
        if (!IsActive && TimeSinceDeactivation > 0.4f)
        {
            Disable();
        }
    }
    
    public void Accept ()
    {
        Hide();
        Singleton<Game>.Instance.Action.Overlay_Prestige.AttemptNavigateToSelf();
    }
}
