/*
 * Detail dialog for a tower type, optionally linked to a placed tower. When a tower instance is
 * given, opening the dialog starts a camera modification along the line from that tower to the
 * camera, and closing it ends the modification over 0.3 seconds. While the dialog is shown,
 * LateUpdate reads the type's stats entry every frame to display its name, description, purchase
 * count, next standard and premium costs and estimated income per second.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DLG_TowerHold : DialogBox
{
    [NonSerialized]
    public ETower Tower;
    [NonSerialized]
    public TowerType Type;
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
        if(Tower != null)
        {
            var cm = Scene.Instance.CameraManager;
            var dir = -cm.MainCamera.transform.forward;
            // Unit direction from the tower toward the camera; only this value reaches
            // BeginModification.
            dir = (cm.MainCamera.transform.position - Tower.transform.position).normalized;

            // The handle is kept in camModifier so that Deactivate can end this same modification
            // by reference.
            camModifier = cm.BeginModification(dir, Quaternion.identity, 0.2f, float.MaxValue);
        }
    }
    public override void Deactivate()
    {
        Scene.Instance.CameraManager.EndModification(ref camModifier, 0.3f);
        base.Deactivate();
    }
    public void InitialiseAndShow(TowerType type, ETower instance = null)
    {
        // A null type is taken from the instance, so callers may pass only the tower; Type must
        // not end up null, because its icon is read next.
        if(type == null && instance != null)
        {
            type = instance.Type;
        }
        Tower = instance;
        Type = type;

        Icon.sprite = Type.Display.Icon;
        Show();
    }
    public void LateUpdate()
    {
        base.LateUpdate();
        Game g = Game.Instance;
        var data = g.Stats.Towers[g.GetTowerId(Type)];
        DynamicText.SetDynamic("Name", Type.Display.Name);
        DynamicText.SetDynamic("Desc", Type.Display.Description);
        DynamicText.SetDynamic("BuyCount", data.BuyCountTotal);
        // Each cost is looked up with its own buy count, so standard and premium purchases are
        // priced independently.
        DynamicText.SetDynamic("CostS", UIGame.StringifyValue(Type.GetStandardCost(data.BuyCount_Standard).Amount, false));
        DynamicText.SetDynamic("CostP", UIGame.StringifyValue(Type.GetPremiumCost(data.BuyCount_Premium).Amount, false));
        DynamicText.SetDynamic("Income", UIGame.StringifyValue(Game.Instance.EstimateIncomePerSecond(Type), true));
        DynamicText.Push();
    }
}
