/*
 * Base message dialog that fills optional legacy text fields and an icon. It animates either
 * through an attached Animator or through the base dialog animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class DLG_MessageBox : DialogBox
{
    public Text TXT_Title;
    public Text TXT_Text;
    public Image ICO_Icon;
    public Text TXT_OkButton;

    public Animator Animator;

    public virtual void Initialise(string title, string text, Sprite icon = null, string okBtnTxt = "OK")
    {
        // A null title or text leaves the previous text unchanged, and the icon is hidden when
        // none is given.
        if (TXT_Title != null && title != null)
            TXT_Title.text = title;
        if (TXT_Text != null && text != null)
            TXT_Text.text = text;
        if (ICO_Icon != null)
        {
            ICO_Icon.enabled = icon != null;
            ICO_Icon.sprite = icon;
        }
        if (TXT_OkButton != null)
            TXT_OkButton.text = okBtnTxt;
    }

    public override void Activate()
    {
        base.Activate();
        // Specify anim phase depending on scene load
        if (Animator != null)
        {
            // When activated with no time yet passed since scene load, the "In" state starts at
            // normalized time 1, so it is already finished; otherwise it plays from the start.
            Animator.Play("In", 0, Time.timeSinceLevelLoad > 0f ? 0 : 1);
        }
    }
    public override void Deactivate()
    {
        // Play outgoing anim
        if (Animator != null)
        {
            Animator.Play("Out");
        }
        base.Deactivate();
    }

    public override void UpdateAnimation()
    {
        // Override default behaviour, replace with animator
        if (Animator != null)
        {
            // Disable if not active and after anim finish
            if (!IsActive && TimeSinceDeactivation > 0.2f)
            {
                // With an Animator, the object is switched off directly 0.2 s after closing
                // instead of going through Disable.
                gameObject.SetActive(false);
            }
        }
        // Default behaviour
        else
        {
            base.UpdateAnimation();
        }
    }
}
