/*
 * List entry for one code string. Initialise looks the code up in TechnologyGame's cheat table and
 * shows its income icon, amount and share button only when it is found. ClickShare builds a share
 * message from the code and its income, and shows it in an in-game message box when the Android
 * share call returns false. LateUpdate cycles the share button's colour through a gradient.
 */
using UnityEngine;
using UnityEngine.UI;

public class UICodeItem : MonoBehaviour, IUIItem<UICodeItem, string>
{
    public Button BTN_Share;
    public Image IMG_ShareButton;
    public Image IMG_Icon;
    public Gradient COL_Share;
    public DynamicTextSet DynamicText;

    public string Item { get; private set; }

    public UICodeItem Create()
    {
        return UnityExt.Instantiate(this, transform.parent, true, true);
    }
    public void Initialise(string item)
    {
        Item = item;
        int idx = TechnologyGame.GetCheatIndex(item);
        bool exists = idx >= 0;
        IMG_Icon.gameObject.SetActive(exists);
        IMG_ShareButton.gameObject.SetActive(exists);
        BTN_Share.interactable = exists;
        // An unknown code uses the default CheatItem, so GetResourceIcon still receives its
        // Income, but the icon object is hidden.
        var cheat = exists ? TechnologyGame.Cheats[idx] : default(TechnologyGame.CheatItem);
        IMG_Icon.sprite = Game.Instance.GetResourceIcon(cheat.Income);
        gameObject.SetActive(true);

        DynamicText.Require();
        DynamicText.SetDynamic("Code", Item);
        DynamicText.SetDynamic("Amount", exists ? UIGame.StringifyValue(cheat.Income.Amount, false) : string.Empty);
        DynamicText.Push();
    }
    public void LateUpdate()
    {
        // The gradient position loops every 2 seconds and is shifted by the entry's x position, so
        // neighbouring entries show different colours; adding 10 keeps the remainder from going
        // negative for moderate x values.
        IMG_ShareButton.color = COL_Share.Evaluate((Time.time / 2 + 10 - transform.position.x / 15) % 1);
    }

    public void ClickShare()
    {
        int idx = TechnologyGame.GetCheatIndex(Item);
        var cheat = idx >= 0 ? TechnologyGame.Cheats[idx] : default(TechnologyGame.CheatItem);
        string text = "Use code " + Item + " for " + cheat.Income.ToString() + "! https://app.example/share";
        if (!AndroidShare.ShareText("Castle Fusion", text))
        {
            Game.Instance.ShowMessage("Share Code", text, null, null, "OK");
        }
    }
}
