using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The tavern stage (root of the additive tavern scene): shows the tables and stools bought so
/// far, lets shown stools take sim updates, and pools the patrons that sit on them.
/// </summary>
public class STavern : Stage
{
    public Patron PatronPrefab;
    public IncomeDisplay IncomePrefab;
    public List<EShield> Shields;
    /// <summary>
    /// Tables in buying order; the first TechnologyTavern.Tables are shown.
    /// </summary>
    public ETavTable[] Tables;
    /// <summary>
    /// Stools in buying order (Stools[i].StoolId is i); the first TechnologyTavern.Stools are
    /// shown.
    /// </summary>
    public ETavStool[] Stools;

    [NonSerialized]
    private List<Patron> patronPool = new List<Patron>();

    public WTavern TavernWorld { get { return (WTavern)World; } }

    public override void Initialise(World world)
    {
        base.Initialise(world);
        UpdateFurniture(false);
    }

    public void Update()
    {
        if (World != null)
            UpdateFurniture(true);
    }

    /// <summary>
    /// Shows what has been bought; a piece shown after start-up plays its pop-in.
    /// </summary>
    private void UpdateFurniture(bool animate)
    {
        var technology = TavernWorld.Technology;
        for (int i = 0; i < Tables.Length; i++)
            SetShown(Tables[i], i < technology.Tables, animate);
        for (int i = 0; i < Stools.Length; i++)
        {
            var stool = Stools[i];
            bool shown = i < technology.Stools;
            SetShown(stool, shown, animate);
            if (shown != stool.RequiresSimUpdate)
            {
                if (shown)
                    stool.EnableSimUpdate();
                else
                    stool.DisableSimUpdate();
            }
        }
    }

    private void SetShown(ETavGenerator item, bool shown, bool animate)
    {
        if (item.gameObject.activeSelf == shown)
            return;
        item.gameObject.SetActive(shown);
        if (shown && animate)
            item.NotifyActivation();
    }

    public Patron RequirePatron()
    {
        if (patronPool.Count > 0)
        {
            var patron = patronPool[patronPool.Count - 1];
            patronPool.RemoveAt(patronPool.Count - 1);
            return patron;
        }
        return Instantiate(PatronPrefab, transform);
    }

    public void ReturnPatron(Patron patron)
    {
        patronPool.Add(patron);
    }
}
