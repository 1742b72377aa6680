/*
 * Connects Unity Purchasing to the game's technology items. Products are registered from the IAPs
 * resource, store product data is pushed into every TechItem, and completed purchases are routed
 * back to the Technology that owns the item. Initialisation can start early through BeginPreload
 * from the splash screen, or later through BeginLoading, which queues Initialise1 on Scene's
 * one-action-per-frame load queue. The static attemptedInitialise flag makes
 * UnityPurchasing.Initialize run at most once per process. Items is built only by Initialise1 from
 * Technologies, so item lookups and product pushes do nothing before that step runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

#pragma warning disable CS0109

public class PurchaseManager : Singleton<PurchaseManager>, IPurchaseInterface
{
    /// <summary>
    /// RequireItems flattens each Technology's Items into Items, in Technologies order.
    /// </summary>
    public Technology[] Technologies;
    public TechItem[] Items;
    
    // Core.
    public Game Game;

    public static readonly string ResourcePath = "Assets/Resources/";
    public static readonly string IAPPath = "IAPs";
    public static readonly string IAPEXT = ".asset";

    // Unity Purchasing.
    private static StoreListener listener = new StoreListener();

    // Loading
    private static bool beganLoading = false;
    /// <summary>
    /// This flag is static, so it holds across scene reloads. It is set before any other work in
    /// InitializeListener, so every later call returns at once, whatever came of the first attempt.
    /// </summary>
    private static bool attemptedInitialise = false;

    // =========================================================================
    // Interface.

    public void Awake()
    {
        // Makes this instance the listener's callback target, which is how NotifyProductsReady and
        // NotifyProductPurchased reach it.
        listener.SetInterface(this);
    }

    // StoreListener calls this when the active product is set up.
    public void NotifyProductsReady()
    {
        UpdateProducts();
    }

    // StoreListener calls this when a product has been purchased.
    public void NotifyProductPurchased(string productId)
    {
        int level = -1;
        // GetItemById sets level to -1 when the id is the item's default product, or to the index
        // of the matching level.
        TechItem item = GetItemById(productId, out level);
        if (item != null)
        {
            NotifyPurchase(item, level);
        }
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", productId));
        }
    }


    // =========================================================================
    // Upgrade score.

    public void NotifyPurchase(TechItem item, int level)
    {
        // Finds the first Technology whose Items holds this item (compared with ==) and lets it
        // handle the purchase. The search stops at that match, so an item listed under two
        // technologies notifies only the first.
        for (int u = 0; u < Technologies.Length; ++u)
        {
            Technology upgrade = Technologies[u];
            for (int c = 0; c < upgrade.Items.Length; ++c)
            {
                if (upgrade.Items[c] == item)
                {
                    upgrade.NotifyPurchased(item, null);
                    return;
                }
            }
        }
        Debug.LogError("Unable to find item " + item);
    }

    // =========================================================================
    // Initialisation of Unity Purchasing.

    private void RequireItems()
    {
        // Duplicates are kept; an item listed under two technologies appears twice in Items.
        List<TechItem> items = new List<TechItem>();
        for (int u = 0; u < Technologies.Length; ++u)
        {
            Technology upgrade = Technologies[u];
            for (int i = 0; i < upgrade.Items.Length; ++i)
            {
                items.Add(upgrade.Items[i]);
            }
        }
        Items = items.ToArray();
    }

    public static void BeginPreload()
    {
        InitializeListener();
    }

    public void BeginLoading()
    {
        // beganLoading is static, so only the first call on any instance queues work.
        if (beganLoading)
        {
            return;
        }
        beganLoading = true;

        // Initialise1 runs on a later LateUpdate. The null entry after it holds the queue one more
        // frame, which keeps Scene.LateUpdate's frame pacing paused and IsLoadQueueEmpty false.
        Singleton<Scene>.Instance.AddLoadItem(Initialise1);
        Singleton<Scene>.Instance.AddLoadItem(null);
    }

    private void Initialise1()
    {
        RequireItems();

        // There is no controller yet, so the listener start is queued between two empty frames. If
        // BeginPreload already called InitializeListener, that queued call returns at once and
        // product data can arrive through NotifyProductsReady instead.
        if (listener.m_StoreController == null)
        {
            Singleton<Scene>.Instance.AddLoadItem(null);
            Singleton<Scene>.Instance.AddLoadItem(InitializeListener);
            Singleton<Scene>.Instance.AddLoadItem(null);
        }
        else
        {
            // The store is already initialised, so its current product data is pushed into the
            // freshly built Items.
            UpdateProducts(listener.m_StoreController);
        }
    }

    private static void InitializeListener()
    {
        if (attemptedInitialise)
        {
            return;
        }
        attemptedInitialise = true;

        if (IsPurchasingInitialised())
        {
            return;
        }

        // Each PurchaseItems entry becomes one product under its generic ProductId. Store-specific
        // ids are added only for the non-empty Apple, Google and Microsoft fields.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Resources.Load takes a path relative to a Resources folder, without the file extension.
        PurchaseItems data = Resources.Load<PurchaseItems>(IAPPath);
        for (int i = 0; i < data.Items.Length; ++i)
        {
            var item = data.Items[i];

            var ids = new IDs();
            if (!string.IsNullOrEmpty(item.ProductIdApple)) { ids.Add(item.ProductIdApple, AppleAppStore.Name); }
            if (!string.IsNullOrEmpty(item.ProductIdGoogle)) { ids.Add(item.ProductIdGoogle, GooglePlay.Name); }
            if (!string.IsNullOrEmpty(item.ProductIdMicrosoft)) { ids.Add(item.ProductIdMicrosoft, WindowsStore.Name); }

            builder.AddProduct(item.ProductId, ToProductType(item.IsConsumable), ids);
        }
        // Initialisation completes asynchronously and reports its result to listener.
        UnityPurchasing.Initialize(listener, builder);
    }
    
    private static ProductType ToProductType(bool isConsumable)
    {
        return (isConsumable) ? ProductType.Consumable : ProductType.NonConsumable;
    }

    public static bool IsPurchasingInitialised()
    {
        // StoreListener sets both references, and purchase and restore need the pair.
        return listener.m_StoreController != null && listener.m_StoreExtensionProvider != null;
    }

    public void PurchaseProductID(string productId)
    {
        try
        {
            if (IsPurchasingInitialised())
            {
                // WithID gives null for an id not registered in InitializeListener. The purchase
                // result comes back later through StoreListener and NotifyProductPurchased.
                Product product = listener.m_StoreController.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    listener.m_StoreController.InitiatePurchase(product);
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }
        catch (Exception e)
        {
            Debug.Log("BuyProductID: FAIL. Exception during purchase. " + e);
        }
    }

    public bool RestorePurchases()
    {
        if (!IsPurchasingInitialised())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return false;
        }
        else if (PlatformSupportsRestore(Application.platform))
        {
            Debug.Log("RestorePurchases started ...");

            // This branch is reached only on iPhone and macOS players. The callback just logs the
            // restore result.
            var apple = listener.m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });

            return true;
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
            return false;
        }
    }

    private void UpdateProducts()
    {
        UpdateProducts(listener.m_StoreController);
    }

    private void UpdateProducts(IStoreController controller)
    {
        if (controller == null)
        {
            return;
        }
        ProductCollection products = controller.products;
        if (products == null)
        {
            return;
        }
        UpdateProducts(products.all);
    }

    private void UpdateProducts(Product[] products)
    {
        // A store that reports before Initialise1 has gathered the items gets its products pushed
        // by Initialise1.
        if (products == null || Items == null)
        {
            return;
        }

        // Every product is offered to every item, so the cost is products × items; for example, 10
        // products and 8 items make 80 PushProductData calls.
        for (int i = 0; i < products.Length; ++i)
        {
            for (int u = 0; u < Items.Length; ++u)
            {
                Items[u].PushProductData(products[i]);
            }
        }
    }

    private TechItem GetItemById(string id, out int level)
    {
        if (Items != null)
        {
            for (int u = 0; u < Items.Length; ++u)
            {
                TechItem item = Items[u];
                // The default product is checked before the per-level products, so an id used by
                // both returns level -1. Items are scanned in order, and the first match wins.
                if (item.Default.IAP.ProductId == id)
                {
                    level = -1;
                    return item;
                }

                for (int i = 0; i < item.MaxLevels; ++i)
                {
                    var levelData = item.GetLevelData(i);
                    if (levelData.IAP.ProductId == id)
                    {
                        level = i;
                        return item;
                    }
                }
            }
        }
        level = -1;
        return null;
    }

    public static bool PlatformSupportsRestore(RuntimePlatform platform)
    {
        // Restore is offered only on these two Apple platforms; RestorePurchases returns false on
        // all others.
        return platform == RuntimePlatform.IPhonePlayer || 
               platform == RuntimePlatform.OSXPlayer;
    }
}
