/*
 * A one-off message dialog with a title, claim button text, body and icon, which runs an optional
 * callback when it closes. Any callback still pending from an earlier showing runs before the new
 * one is stored. NotifyClose clears the field before invoking, so each callback runs at most once,
 * even if it reopens the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

public class DLG_Message : DialogBox
{
    public TMP_Text Title;
    public TMP_Text Claim;
    public TMP_Text Message;
    public Image Icon;
    private Action OnClose;

    public void InitialiseAndShow (string title, string message, Sprite image, Action onClose, string claimTxt="CLAIM")
    {
        NotifyClose();

        Title.text = title;
        Claim.text = claimTxt;
        Message.text = message;
        Icon.sprite = image;

        this.OnClose = onClose;
        this.NavigateToSelf();
    }

    public override void Deactivate()
    {
        NotifyClose();
        base.Deactivate();
    }

    private void NotifyClose ()
    {
        Action callback = OnClose;
        OnClose = null;
        if (callback != null)
            callback.Invoke();
    }
}
