/*
 * Sets up Unity IAP with a fixed list of consumable gem packs and passes each completed purchase
 * to subscribers of a static event. Start registers every product ID and begins initialization.
 * The store answers through the IStoreListener callbacks, and only once OnInitialized has stored
 * the controller can BuyConsumable start a purchase. Failures are only logged.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    public static event Action<PurchaseEventArgs> OnPurchaseConsumable;

    public string[] consumableProducts = {
        "gems_pack_small", "gems_pack_middle", "gems_pack_large", "gems_pack_giant", "gems_pack_giant_max",
        "gems_pack_small_prfree", "gems_pack_middle_prfree", "gems_pack_large_prfree", "gems_pack_giant_prfree", "gems_pack_giant_max_prfree" };

    IStoreController storeController;

    void Start()
    {
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        foreach (string id in consumableProducts)
        {
            builder.AddProduct(id, ProductType.Consumable);
        }
        // Initialization is asynchronous: its result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    // gem pack buttons
    public void BuyConsumable(string productId)
    {
        // Until initialization succeeds, a purchase request is logged and dropped.
        if (storeController == null)
        {
            Debug.Log("IAP: store is not initialized");
            return;
        }
        storeController.InitiatePurchase(productId);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        storeController = controller;
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("IAP: initialization failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (OnPurchaseConsumable != null)
        {
            OnPurchaseConsumable(args);
        }
        // Complete is returned whether or not anyone is subscribed. The store then treats the
        // consumable as delivered once the event has been raised.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("IAP: purchase of " + product.definition.id + " failed: " + failureReason);
    }
}
