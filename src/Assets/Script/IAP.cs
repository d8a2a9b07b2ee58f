using UnityEngine;
using UnityEngine.Purchasing;
using System;

/// <summary>
/// Unity IAP listener, called back after InitializeIAP. Other scripts learn the init and purchase
/// results through the static events.
/// </summary>
public class IAP : Singleton<IAP>, IStoreListener
{
    public IStoreController mController;
    private IAppleExtensions mAppleExtensions;
    public static event Action FinishInit;
    public static event Action<string> FinishPurchase;
    public static event Action FailPurchase;

    #region//Unity 註冊步驟
    /// <summary>
    /// 1. Called when Unity IAP is ready to make purchases.
    /// </summary>
    /// <param name="controller"></param>
    /// <param name="extensions"></param>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mController = controller;
        mAppleExtensions = extensions.GetExtension<IAppleExtensions>();

        // Enumerate and debug log all the product ids available in the App Store account

        Debug.Log("[IAP OnInitialized] Available items:");
        foreach (var item in controller.products.all)
        {
            if (item.availableToPurchase)
            {
                Debug.Log(string.Join(" - ", new[] {
                    item.metadata.localizedTitle,
                    item.metadata.localizedDescription,
                    item.metadata.isoCurrencyCode,
                    item.metadata.localizedPrice.ToString(),
                    item.metadata.localizedPriceString
                }));
            }
        }
        // With no subscriber, the init result is dropped. Subscribe before calling InitializeIAP.
        if (FinishInit == null) return;
        FinishInit();
    }
    /// <summary>
    /// 2. Called when a purchase has completed.
    /// </summary>
    /// <param name="e"></param>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        Debug.Log("Purchase OK: " + e.purchasedProduct.definition.id);
        Debug.Log("Receipt: " + e.purchasedProduct.receipt);
        Debug.Log("transactionID: " + e.purchasedProduct.transactionID);
        // The receipt goes to subscribers. Returning Complete marks the transaction finished right
        // away, so Unity IAP will not hand it over again.
        if (FinishPurchase != null) FinishPurchase(e.purchasedProduct.receipt);
        return PurchaseProcessingResult.Complete;
    }
    /// <summary>
    /// 3. Called when a purchase has failed.
    /// </summary>
    /// <param name="item"></param>
    /// <param name="r"></param>
    public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
    {
        Debug.Log("Purchase failed: " + item.definition.id);
        Debug.Log(r);
        // Subscribers are told only that a purchase failed, not which product or why.
        if (FailPurchase != null) FailPurchase();
    }
    /// <summary>
    /// Called for significant error.
    /// </summary>
    /// <param name="error"></param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing has failed to initialize. Check InitializationFailureReason for more information.
        Debug.Log("Billing failed to initialize!");

        // Other reasons get only the log line above.
        switch (error)
        {
            case InitializationFailureReason.AppNotKnown:
                Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
                break;
            case InitializationFailureReason.PurchasingUnavailable:
                // Ask the user if billing is disabled in device settings.
                Debug.Log("Billing disabled!");
                break;
            case InitializationFailureReason.NoProductsAvailable:
                // Developer configuration error; check product metadata.
                Debug.Log("No products available for purchase!");
                break;
        }
    }

    #endregion

    #region //初始化 IAP
    public void InitializeIAP()
    {
        // Create the product catalog.
        var module = StandardPurchasingModule.Instance();
        var builder = ConfigurationBuilder.Instance(module);
        //Publick Key By Google!
        builder.Configure<IGooglePlayConfiguration>().SetPublicKey("YOUR_GOOGLE_PLAY_PUBLIC_KEY");

        // These ids must match the products set up in the stores. IAPUI picks products by position
        // in products.all, not by id.
        builder.AddProduct("key01", ProductType.Consumable);
        builder.AddProduct("key02", ProductType.Consumable);
        builder.AddProduct("key03", ProductType.Consumable);

        // Initialization is asynchronous. OnInitialized or OnInitializeFailed follows later.
        UnityPurchasing.Initialize(this, builder);

    }

    void OnTransactionsRestored(bool success)
    {
        Debug.Log("Transactions restored." + success);
    }

    void OnDeferred(Product item)
    {
        Debug.Log("Purchase deferred: " + item.definition.id);
    }
    #endregion
}
