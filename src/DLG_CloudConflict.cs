/*
 * Presents a save conflict between a local and a cloud game record and reports the player's choice
 * through a callback. InitialiseAndShow fills the cloud values under keys prefixed "C" and the
 * local ones under "L", marks either side that is corrupt or incompatible, and stores the
 * callback. Closing through Hide reports Cancel. The confirm methods report their own choice and
 * then call the base Hide directly, so Cancel is not sent as well.
 */
using UnityEngine;

public class DLG_CloudConflict : DialogBox
{
    public enum Results
    {
        Cancel,
        Local,
        Cloud
    }

    public DynamicTextSet DynamicText;
    public UnityEngine.UI.Graphic IMG_CCorrupt;
    public UnityEngine.UI.Graphic IMG_LCorrupt;
    // Data
    private GameMeta local, cloud;
    // Result
    public System.Action<Results> OnResult;

    /// <summary> Show sync conflict UI to the user </summary>
    public void InitialiseAndShow(GameMeta local, GameMeta cloud, System.Action<Results> onResult)
    {
        base.Show();

        this.local = local;
        this.cloud = cloud;

        // All SetData writes happen between Require and Push.
        DynamicText.Require();

        SetData(cloud, "C");
        SetData(local, "L");

        DynamicText.Push();

        if (IMG_CCorrupt != null)
        {
            IMG_CCorrupt.gameObject.SetActive(cloud.IsCorrupt || cloud.Incompatible);
        }
        if (IMG_LCorrupt != null)
        {
            IMG_LCorrupt.gameObject.SetActive(local.IsCorrupt || local.Incompatible);
        }

        Show(onResult);
    }
    private void SetData(GameMeta meta, string prefix)
    {
        DynamicText.SetDynamic(prefix+"Device", meta.DeviceName);
        DynamicText.SetDynamic(prefix+"Std", UIGame.StringifyValue(meta.Resource_Standard, false));
        DynamicText.SetDynamic(prefix+"Prem", UIGame.StringifyValue(meta.Resource_Premium, false));
        DynamicText.SetDynamic(prefix+"Pres", UIGame.StringifyValue(meta.Resource_Prestige, false));
        DynamicText.SetDynamic(prefix+"Time", UIGame.StringifyTime(meta.PlayTime));
        // The date is shown as day/month/year with no zero padding; for example, day 5 of month 3
        // starts "5/3/".
        DynamicText.SetDynamic(prefix+"Date", meta.UpdateTime.Day+"/"+meta.UpdateTime.Month+"/"+meta.UpdateTime.Year);
    }
    /// <summary>
    /// Only stores the callback. It does not call the base Show, which InitialiseAndShow has
    /// already done.
    /// </summary>
    public void Show(System.Action<Results> onResult)
    {
        this.OnResult = onResult;
    }
    public override void Hide()
    {
        if (OnResult != null)
            OnResult(Results.Cancel);
        base.Hide();
    }

    public void ConfirmLocal()
    {
        // Taps on an inactive box, or within the first half second after it opens, are ignored.
        if (!IsActive || TimeSinceActivation < 0.5f)
            return;

        if (OnResult != null)
            OnResult(Results.Local);
        base.Hide();
    }
    public void ConfirmCloud()
    {
        if (!IsActive || TimeSinceActivation < 0.5f)
            return;

        if (OnResult != null)
            OnResult(Results.Cloud);
        base.Hide();
    }
}
