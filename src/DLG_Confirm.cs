/*
 * A yes/no message box that reports through OnResult: Confirm sends true, while Cancel or any
 * other Hide sends false. Confirm calls the base Hide, so false is not sent after true.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DLG_Confirm : DLG_MessageBox
{
    public Action<bool> OnResult;

    public void Show(Action<bool> onResult)
    {
        this.OnResult = onResult;
        Show();
    }

    public override void Hide()
    {
        base.Hide();

        if (OnResult != null)
        {
            OnResult(false);
        }
    }

    public void Confirm()
    {
        if (OnResult != null)
        {
            OnResult(true);
        }
        base.Hide();
    }

    public void Cancel ()
    {
        Hide();
    }
}
