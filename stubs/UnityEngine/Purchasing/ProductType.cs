// Stand-in for UnityEngine.Purchasing.ProductType (Unity IAP).

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Whether a product can be bought again.
    /// </summary>
    public enum ProductType
    {
        Consumable,
        NonConsumable
    }
}
