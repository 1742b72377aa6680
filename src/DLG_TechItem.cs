/*
 * Detail dialog for a single TechItem: InitialiseAndShow stores the item, sets its level icon and
 * shows the dialog, and LateUpdate then refreshes its name, description, purchase count, level and
 * two effect values every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DLG_TechItem : DialogBox
{
    [NonSerialized]
    public TechItem Item;
    public DynamicTextSet DynamicText;
    public Image Icon;

	CameraManager.Modification camModifier;
	
    public void Awake()
    {
        base.Awake();
        DynamicText.Initialise();
    }
    public override void Activate()
    {
        base.Activate();
    }
    public override void Deactivate()
    {
		Scene.Instance.CameraManager.EndModification(ref camModifier, 0.3f);
        base.Deactivate();
    }
    public void InitialiseAndShow(TechItem item)
    {
        Item = item;
        Icon.sprite = Item.GetLevelData().Icon;
        Show();
    }
    public void LateUpdate()
    {
        base.LateUpdate();
        TechItem.LevelData data = Item.GetLevelData();
        Upgrade upgrade = data.Upgrade;
        // Levels without their own Upgrade fall back to the item's default one, so an Upgrade is
        // always available for the effect lines.
        if(upgrade == null)
            upgrade = Item.Default.Upgrade;
        Upgrade.UpgradeMeta metaTotal = upgrade.GetMeta(Game.Instance.Technology.State);
        // metaTotal is read from the whole technology state, while metaItem applies only this item
        // to the identity state, so the dialog can show the item's own effect next to the combined
        // total.
        Upgrade.UpgradeMeta metaItem = upgrade.GetMeta(Item.Apply(Upgrade.StateData.Identity, 1000000));
        DynamicText.SetDynamic("Name", data.Name);
        DynamicText.SetDynamic("Desc", data.Description);
        DynamicText.SetDynamic("BuyCount", Item.PurchaseCount);
        DynamicText.SetDynamic("Level", UIGame.StringifyValue(Item.CurrentLevel, false));
        DynamicText.SetDynamic("EffectI", UITechItem.FormatField(metaItem.Field, metaItem.CurrentValue));
        DynamicText.SetDynamic("EffectT", UITechItem.FormatField(metaTotal.Field, metaTotal.CurrentValue));
        DynamicText.Push();
    }
}
