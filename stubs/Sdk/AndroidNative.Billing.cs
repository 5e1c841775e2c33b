// Stand-in for the Android Native plugin's in-app billing (not its code): the store connects but takes no payment,
// so a purchase fails (unpaid) unless the host's own call SucceedNextPurchase() lets the next one through.
// The store remembers what is owned; retrieving the product details fills the inventory from that.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum GooglePurchaseState { PURCHASED, CANCELED, REFUNDED }

public class GooglePurchaseTemplate
{
    public readonly string SKU;
    public readonly GooglePurchaseState state;
    public GooglePurchaseTemplate(string sku, GooglePurchaseState state) { SKU = sku; this.state = state; }
}

public class AndroidInventory
{
    public readonly List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
}

public class BillingResult
{
    public readonly bool isSuccess;
    public readonly int response; // Google Play billing response codes: 0 OK, 6 ERROR
    public readonly string message;
    public readonly GooglePurchaseTemplate purchase;

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        isSuccess = response == AndroidInAppPurchaseManager.BILLING_RESPONSE_RESULT_OK;
        this.response = response;
        this.message = message;
        this.purchase = purchase;
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
    public const int BILLING_RESPONSE_RESULT_OK = 0;
    public const int BILLING_RESPONSE_RESULT_ERROR = 6;

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    private static bool succeedNextPurchase;
    private static readonly List<string> ownedSkus = new List<string>();

    public bool IsConnected { get; private set; }
    public AndroidInventory inventory = new AndroidInventory();

    // host-side: the next Purchase call (only that one) is paid and succeeds
    public static void SucceedNextPurchase() => succeedNextPurchase = true;

    // host-side: the store records the SKU as owned by the player (seen by the next retrieveProducDetails)
    public static void AddOwnedPurchase(string sku)
    {
        if (!ownedSkus.Contains(sku))
            ownedSkus.Add(sku);
    }

    public void loadStore() => AnswerNextFrame(() =>
    {
        IsConnected = true;
        ActionBillingSetupFinished?.Invoke(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Setup successful."));
    });

    public void Purchase(string sku)
    {
        bool paid = succeedNextPurchase;
        succeedNextPurchase = false;
        AnswerNextFrame(() =>
        {
            BillingResult result;
            if (paid)
            {
                AddOwnedPurchase(sku);
                GooglePurchaseTemplate purchase = new GooglePurchaseTemplate(sku, GooglePurchaseState.PURCHASED);
                inventory.purchases.RemoveAll(p => p.SKU == sku);
                inventory.purchases.Add(purchase);
                result = new BillingResult(BILLING_RESPONSE_RESULT_OK, "Purchase successful.", purchase);
            }
            else
            {
                result = new BillingResult(BILLING_RESPONSE_RESULT_ERROR, "Purchase failed: no payment was made.",
                    new GooglePurchaseTemplate(sku, GooglePurchaseState.CANCELED));
            }
            Debug.Log("Billing: purchase of " + sku + ": " + result.message);
            ActionProductPurchased?.Invoke(result);
        });
    }

    public void retrieveProducDetails() => AnswerNextFrame(() =>
    {
        inventory.purchases.Clear();
        foreach (string sku in ownedSkus)
            inventory.purchases.Add(new GooglePurchaseTemplate(sku, GooglePurchaseState.PURCHASED));
        ActionRetrieveProducsFinished?.Invoke(new BillingResult(BILLING_RESPONSE_RESULT_OK, "Inventory loaded."));
    });

    internal static void ResetState()
    {
        succeedNextPurchase = false;
        ownedSkus.Clear();
        ActionBillingSetupFinished = null;
        ActionProductPurchased = null;
        ActionRetrieveProducsFinished = null;
        ForgetInstance();
    }
}
