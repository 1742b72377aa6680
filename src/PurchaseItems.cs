using System;
using UnityEngine;

/// <summary>
/// The in-app product catalogue, loaded from Resources/IAPs: one entry per product, with its
/// cross-store id and optional per-store ids.
/// </summary>
public class PurchaseItems : ScriptableObject
{
    /// <summary>
    /// One product: ProductId is what the store reports back; the per-store ids are optional.
    /// </summary>
    [Serializable]
    public class Item
    {
        public string ProductId;
        public string ProductIdApple;
        public string ProductIdGoogle;
        public string ProductIdMicrosoft;
        public bool IsConsumable;
    }

    public Item[] Items = new Item[0];
}
