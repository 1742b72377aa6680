/*
 * Shows a message dialog about a tapped item and, when its action button is used, moves the UI to
 * that item. Initialise stores the target and fills both the base message box's legacy Text fields
 * and any TextMeshPro fields. Update pulses a glow colour and swings the action button every
 * frame. ShowAction navigates to the stored target and plays the accept sound, clearing Target
 * first so the following Hide does not also play the deny sound; closing any other way plays deny.
 * UpdateAnimation slides and scales the box by moving its pivot and disables it once the exit
 * motion ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

/// <summary> A dialog box which either shows the user information about that
/// which they just tapped, or, if they tap the cog button, goes to that thing directly.
/// </summary>
public class DLG_ActionBox : DLG_MessageBox
{
    /// Members ///

    public Text TXT_Cue;
    /// <summary>
    /// The item to navigate to. While it is non-null the box is still waiting for a decision, which
    /// is how ShowAction and Hide choose between the accept and deny sounds.
    /// </summary>
    public MonoBehaviour Target;

    public TMP_Text TMP_Title;
    public TMP_Text TMP_Text;
    public TMP_Text TMP_Cue;

    public Image IMG_Glow;
    public Gradient GRAD_Glow;

    public Transform RT_ActionBtn;
    public AnimationCurve BtnRotation;

    public AudioSourceRandomizer Sound_Deny;
    public AudioSourceRandomizer Sound_Accept;

    /// Methods ///

    /// <summary> Sets the title, and the text of the statistics </summary>
    public void Initialise(string title, string text, string cue, MonoBehaviour target, Sprite icon=null)
    {
        Target = target;

        // The base fills the legacy Text fields and enables the icon only when one is given; the
        // button label is always "OK" here.
        base.Initialise(title, text, icon, "OK");

        if (TXT_Cue != null)
            TXT_Cue.text = cue;
        if (TMP_Title != null)
            TMP_Title.text = title;
        if (TMP_Text != null)
            TMP_Text.text = text;
        if (TMP_Cue != null)
            TMP_Cue.text = cue;
    }

    public void Update()
    {
        // The glow runs through the gradient once every 4 seconds: at Time.time 6, (6 / 4) % 1 =
        // 0.5 samples the gradient's middle.
        if (IMG_Glow != null)
        {
            // Glow color
            IMG_Glow.color = GRAD_Glow.Evaluate((Time.time / 4) % 1f);
        }

        // The button's rotation curve is sampled over a repeating 10 second window; for example,
        // Time.time 23 samples the curve at 3.
        float time = Time.time % 10f;

        // Rotate button
        RT_ActionBtn.localRotation = Quaternion.AngleAxis(BtnRotation.Evaluate(time), Vector3.forward);
    }

    public void ShowAction()
    {
        // Navigation runs while Target is still set. With a null Target the static overload only
        // logs an error and no accept sound plays.
        ShowAction(Target);

        if (Target != null)
        {
            Sound_Accept.PlayOrNull();
            // Clearing Target here stops the Hide below from also playing the deny sound.
            Target = null;
        }
        Hide();
    }

    public override void Hide()
    {
        base.Hide();

        // Target is still set only when the box closes without ShowAction, so this branch is the
        // dismiss path.
        if (Target != null)
        {
            Sound_Deny.PlayOrNull();
            Target = null;
        }
    }

    /// <summary>
    /// Tech items are looked up in the upgrades or offers tab and flashed. Pages are opened
    /// together with every enclosing page, from the outermost inward. Any other target only logs an
    /// error.
    /// </summary>
    public static void ShowAction(MonoBehaviour target)
    {
        Game game = Singleton<Scene>.Instance.Game;
        UIGame gameUI = game.GameUI;
        UIWorld worldUI = gameUI.WorldUI;

        if (target is TechItem)
        {
            TechItem techItem = (TechItem)target;

            // The game UI is made active before its tabs are navigated.
            if (!gameUI.IsActive)
                gameUI.NavigateToSelf();

            UITTech techUI = null;
            UITechItem techItemUI = null;
            // The upgrades tab is tried first, then offers. After the loop, techUI is the tab that
            // held the item, or the offers tab if neither did.
            for (int tabIndex = 0; tabIndex < 2; tabIndex++)
            {
                techUI = tabIndex == 0 ? worldUI.TAB_Upgrades : worldUI.TAB_Offers;
                techItemUI = techUI.GetItem(techItem);

                if (techItemUI != null)
                    break;
            }
            if (techItemUI != null)
            {
                if (!techUI.IsActive)
                    techUI.NavigateToSelf();

                techItemUI.Flash(1.3f);
            }
            else
            {
                Debug.LogError("Unable to find item " + techItem);
            }
        }
        else if (target is UIPage)
        {
            List<UIPage> sequence = new List<UIPage>();
            sequence.Add((UIPage)target);
            // Walks up the transform hierarchy and collects each ancestor that carries a UIPage,
            // so the list runs from the target out to its outermost page.
            for (Transform trans = sequence[0].transform.parent; trans != null; trans = trans.parent)
            {
                UIPage page = trans.GetComponent<UIPage>();
                if (page != null)
                    sequence.Add(page);
            }
            // Run sequence backwards
            for (int i = sequence.Count - 1; i >= 0; i--)
            {
                UIPage page = sequence[i];
                // The outermost page is attempted first and the target itself last.
                page.AttemptNavigateToSelf();
            }
        }
        else
        {
            Debug.LogError("Unable to perform action " + target);
        }
    }

    public override void UpdateAnimation()
    {
        // incomingDuration stays 0, so the outgoing timings below start right at deactivation.
        float incomingDuration = 0f;

        RectTransform rt = (RectTransform)transform;
        Vector2 pivot = rt.pivot;

        // Incoming info
        if (IsActive)
        {
            // While active, pivot y starts at 2.0 (0.5 + 1.5) and settles to 0.5 after one second.
            // The inner ease moves from 1.5 to 0.3 over 0.6 s, and the outer ease blends that
            // value toward 0 over 1 s.
            pivot.y = // Tap to incoming
                0.5f + Easing.PowerOut(          // Ease out
                    Easing.PowerOut(1.5f, 0.3f, 5f, Mathf2.Unlerp(0f, 0.6f, TimeSinceActivation)),
        // Incoming to active
                0f, 10f,
                Mathf2.Unlerp(0f, 1f, TimeSinceActivation)
                    );
            // Scale is the reciprocal of an ease from 0.8 to 1 over 0.6 s, so the box starts at
            // 1.25x and shrinks to normal size.
            rt.localScale = Vector3.one / Easing.PowerOut(0.8f, 1f, 5f, Mathf2.Unlerp(0f, 0.6f, TimeSinceActivation));
        }
        // Outgoing info
        else
        {
            // On close, both terms grow over 0.3 s and push pivot y from 0.5 to 2.0 (0.5 + 1 +
            // 0.5).
            pivot.y = 0.5f+ // Active to hide
                Easing.PowerIn(             // Ease in
                 0f,
                    1f,
                    1.5f,
                    Mathf2.Unlerp(0f, 0.3f, TimeSinceDeactivation-incomingDuration)
                )+ // Should-hide to hide
                Easing.PowerIn(
                    0f,
                    0.5f,
                    2f,
                    Mathf2.Unlerp(0f, 0.3f, TimeSinceDeactivation-incomingDuration)//Size
                    );
            // Dividing by an ease from 1 to 0.5 enlarges the box up to 2x while it leaves.
            rt.localScale = Vector3.one / Easing.PowerIn(
                1f,
                0.5f,
                1.5f,
                Mathf2.Unlerp(0f, 0.3f, TimeSinceDeactivation-incomingDuration)
                );
        }
        rt.pivot = pivot;

        // Disable if not active and after anim finish
        if (!IsActive && TimeSinceDeactivation > 0.3f+incomingDuration)
        {
            // The box is disabled only after the 0.3 s exit motion has finished.
            Disable();
        }
    }
}
