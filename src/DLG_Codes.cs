/*
 * Shows up to five code names drawn from the technology state. On first activation it builds five
 * items from a hidden prefab and lays them out in a row of three above a row of two. Each
 * activation then draws one random code per unlocked slot, capped at five, and gives the remaining
 * items an empty name.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

public class DLG_Codes : DialogBox
{
    /// Members ///

    public UICodeItem ItemPrefab;
    [NonSerialized] public UICodeItem[] CodeItems;

    /// Methods ///

    public void Awake()
    {
        base.Awake();

        if (ItemPrefab != null)
        {
            // The prefab is hidden so that only its instantiated copies appear.
            ItemPrefab.gameObject.SetActive(false);
        }
    }

    public override void Activate()
    {
        TechnologyGame technology = Singleton<Game>.Instance.Technology;
        int maxCodes = Mathf.Min(5, technology.State.UnlockedCodes);

        if (CodeItems == null)
        {
            CodeItems = new UICodeItem[5];
            for (int i = 0; i < CodeItems.Length; i++)
            {
                CodeItems[i] = ItemPrefab.Instantiate(transform, true, true); 

                // Set pos
                int slotStep = 2;
                // Stepping by 2 modulo 5 maps items 0 to 4 onto slots 0, 2, 4, 1 and 3. This puts
                // items 0, 3 and 1 in the top row and items 4 and 2 in the bottom row.
                int slot = i * slotStep % CodeItems.Length;
                int row = slot / 3;
                int column = slot % 3;
                int itemsInRow = row == 0 ? 3 : 2;
                // Each row is centred on x 0 with 340 spacing: a full row sits at 340, 0 and -340,
                // and a two-item row at 170 and -170. The top row is at y 140 and the bottom row
                // at -300.
                CodeItems[i].transform.localPosition = new Vector3(
                    -340f * (column - ((float)itemsInRow - 1) / 2),
                    row == 0 ? 140 : -300,
                    0f);
            }
        }
        // Shuffle code names around
        List<int> codes = new List<int>();
        for (int i=0;i<maxCodes;i++)
        {
            codes.Add(technology.GetRandomCode(i));
        }
        for (int i = 0; i < CodeItems.Length; i++)
        {
            // Item i shows the i-th drawn code; items beyond the drawn codes get an empty name.
            CodeItems[i].Initialise(i < codes.Count ? technology.GetCodeName(codes[i]) : string.Empty);
        }

        base.Activate();
    }
}
