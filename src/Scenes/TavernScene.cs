/*
 * Builds the additive tavern scene in one pass. Build places a root holding STavern and SR_Tavern
 * at MainScene.TavernOrigin, then adds a floor, a back wall, an inactive patron prefab, the bar
 * with six tables and their stools, and three shields, filling the stage's lists as it goes. Each
 * table's stools enter Entities before the table itself, and the shields come last. Generator
 * gives every table and stool its position and empty prop and level arrays.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The additive "Tavern" scene: the tavern stage (STavern on the scene root) with the bar and six
/// tables in buying order, their stools (four at the bar, two per table), the prestige shields on
/// the back wall and the patron prefab.
/// </summary>
public static class TavernScene
{
    public static void Build()
    {
        var tavern = SceneKit.Add<STavern>("TavernHall");
        tavern.gameObject.AddComponent<SR_Tavern>();
        var t = tavern.transform;
        t.position = MainScene.TavernOrigin;
        tavern.Entities = new List<Entity>();
        tavern.Shields = new List<EShield>();
        tavern.IncomePrefab = MainScene.IncomePrefab;
        SceneKit.Block("Floor", t, new Vector3(0, -0.5f, 0), new Vector3(16, 1, 16));
        SceneKit.Block("Wall", t, new Vector3(0, 3, 7.5f), new Vector3(16, 7, 1));

        // The holder is inactive, so the patron stays asleep until the stage instantiates a copy.
        var patron = SceneKit.Add<Patron>("Patron", SceneKit.Holder("Prefabs", t));
        patron.Animator = patron.gameObject.AddComponent<Animator>();
        var body = SceneKit.Block("Body", patron.transform, new Vector3(0, 1.2f, 0), new Vector3(0.5f, 1f, 0.4f));
        patron.Renderers = new Renderer[] { body.GetComponent<MeshRenderer>() };
        tavern.PatronPrefab = patron;

        // Index 0 is the bar (an ETavBar); indices 1 to 6 are plain tables.
        var tables = new ETavTable[7];
        var stools = new List<ETavStool>();
        for (int i = 0; i < tables.Length; i++)
        {
            bool bar = i == 0;
            var table = bar ? SceneKit.Add<ETavBar>("Bar", t) : SceneKit.Add<ETavTable>("Table" + i, t);
            var size = bar ? new Vector3(6, 1.2f, 1.2f) : new Vector3(1.6f, 1f, 1.6f);
            // Tables form a 3x2 grid. For example, i = 5 gives column (5-1)%3 = 1, so x = 0, and
            // row (5-1)/3 = 1, so z = -4.5.
            var position = bar ? new Vector3(0, 0, 4) : new Vector3(-3.5f + 3.5f * ((i - 1) % 3), 0, -1 - 3.5f * ((i - 1) / 3));
            Generator(table, position);
            SceneKit.Block("Body", table.transform, new Vector3(0, size.y / 2, 0), size);
            // The collider's bottom stays on the floor (centre raised 0.2, height grown 0.4), and
            // its top reaches 0.4 above the body.
            table.TapColliders = new Collider[] { SceneKit.Collider(table.gameObject, new Vector3(0, size.y / 2 + 0.2f, 0), size + new Vector3(0, 0.4f, 0)) };
            table.GemPivot = SceneKit.Block("Gem", table.transform, new Vector3(0, size.y + 0.3f, 0), Vector3.one * 0.3f);
            table.Stools = new ETavStool[bar ? 4 : 2];
            for (int s = 0; s < table.Stools.Length; s++)
            {
                // Ids count stools across the whole tavern: the bar takes 0 to 3, Table1 takes 4
                // and 5, and so on up to 15.
                var stool = SceneKit.Add<ETavStool>("Stool" + stools.Count, t);
                stool.StoolId = stools.Count;
                // Bar stools sit at x = -2.25, -0.75, 0.75 and 2.25 on z = 2.8. Table stools sit
                // 1.4 to the left and right of their table.
                Generator(stool, bar ? new Vector3(-2.25f + 1.5f * s, 0, 2.8f) : position + new Vector3(s == 0 ? -1.4f : 1.4f, 0, 0));
                SceneKit.Block("Body", stool.transform, new Vector3(0, 0.4f, 0), new Vector3(0.6f, 0.8f, 0.6f));
                table.Stools[s] = stool;
                stools.Add(stool);
                tavern.Entities.Add(stool);
            }
            tables[i] = table;
            tavern.Entities.Add(table);
        }
        tavern.Tables = tables;
        tavern.Stools = stools.ToArray();

        for (int i = 0; i < 3; i++)
        {
            var shield = SceneKit.Body("Shield" + i, t).gameObject.AddComponent<EShield>(); // its mesh on itself, as Pull expects
            shield.transform.localPosition = new Vector3(-3 + 3 * i, 3f, 6.8f);
            shield.Renderer = shield.GetComponent<MeshRenderer>();
            shield.TapColliders = new Collider[] { SceneKit.Collider(shield.gameObject, Vector3.zero, new Vector3(1.5f, 2f, 0.4f)) };
            tavern.Shields.Add(shield);
            tavern.Entities.Add(shield);
        }
    }

    static void Generator(ETavGenerator item, Vector3 position)
    {
        item.transform.localPosition = position;
        item.Props = new Transform[0];
        item.LevelTransforms = new Transform[0];
    }
}
