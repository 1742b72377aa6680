/// <summary>
/// A manager of pages that open over nothing (tabs, dialogs, overlays): the back key closes its
/// open page, after the managers below that page have had their turn.
/// </summary>
public class GUISubManager : GUIManager
{
    public override bool SendBack()
    {
        if (base.SendBack())
            return true;

        UIPage active = Active;
        if (active == null)
            return false;

        // A blocking page (a running sequence) swallows the back key.
        if (active.IsBlocking)
            return true;

        // Dialogs close through Hide, so that their own closing callbacks run.
        DialogBox box = active as DialogBox;
        if (box != null)
            box.Hide();
        else
            active.SendBack();
        return true;
    }
}
