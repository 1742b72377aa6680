using UnityEngine;

/// <summary>
/// Array helpers: random picks, IndexOf, and the duplicate check of the tech items' file ids.
/// </summary>
public static class ArrayExt
{
    public static T SelectRandom<T>(this T[] items)
    {
        return items[Random.Range(0, items.Length)];
    }

    /// <summary>A random element with an index from min up to, not including, max.</summary>
    public static T SelectRandom<T>(this T[] items, int min, int max)
    {
        return items[Random.Range(min, max)];
    }

    /// <summary>The index of the first element equal to item, or -1.</summary>
    public static int IndexOf<T>(this T[] items, T item)
    {
        return System.Array.IndexOf(items, item);
    }

    /// <summary>
    /// Logs an error for each pair of items sharing a FileId, the character that names an item in
    /// the save.
    /// </summary>
    public static void CheckDuplicatesChar(this TechItem[] items)
    {
        for (int i = 0; i < items.Length; i++)
        {
            for (int j = i + 1; j < items.Length; j++)
            {
                if (items[i].FileId == items[j].FileId)
                {
                    Debug.LogError("Duplicate FileId '" + items[i].FileId + "' on " + items[i].name + " and " + items[j].name);
                }
            }
        }
    }
}
