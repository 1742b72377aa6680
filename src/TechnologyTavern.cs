using UnityEngine;

/// <summary>
/// The tavern's technology: its tech items (grouped in Tiers) plus the furniture bought in the
/// tavern. The first 2 stools and 1 table come free.
/// </summary>
public class TechnologyTavern : Technology
{
    public int Bar = 0;
    public int Stools = 2;
    public int Tables = 1;
    public TavernTier[] Tiers;

    /// <summary>
    /// Saves the tech items, then the bar level and the stool and table counts.
    /// </summary>
    public static void Serialize(Serializer serializer, TechnologyTavern tree)
    {
        using (new SerializerDebug(serializer, "TechTavern"))
        {
            Technology.Serialize(serializer, tree);

            int bar = serializer.SerializeInline(tree != null ? tree.Bar : 0);
            int stools = serializer.SerializeInline(tree != null ? tree.Stools : 2);
            int tables = serializer.SerializeInline(tree != null ? tree.Tables : 1);
            if (tree != null && serializer.IsReading)
            {
                tree.Bar = bar;
                tree.Stools = stools;
                tree.Tables = tables;
            }
        }
    }
}
