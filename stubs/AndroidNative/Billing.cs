// Stand-in for the Android Native plug-in's billing and licensing (Google Play in-app billing and
// licence checks). No key ships with it, the store answers unpaid and the licence always refuses:
// only code among the tests may add a purchase to the inventory.
using System;
using System.Collections.Generic;
using UnityEngine;

public class AndroidNativeSettings
{
    public static readonly AndroidNativeSettings Instance = new AndroidNativeSettings();

    /// <summary>The publisher's key is not part of this build.</summary>
    public string base64EncodedPublicKey = string.Empty;
}

public class GooglePurchaseTemplate
{
    public string SKU;
    public string orderId;

    public override string ToString() { return SKU + " " + orderId; }
}

public class GoogleProductTemplate
{
    public string SKU;
    public string title;
    public string LocalizedPrice;
}

public class BillingResult
{
    public bool isSuccess;
    public int response;
    public string message;
    public GooglePurchaseTemplate purchase;

    public BillingResult(bool success, int response, string message)
    {
        isSuccess = success;
        this.response = response;
        this.message = message;
    }
}

public class AndroidInventory
{
    public List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();
    public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();

    public bool IsProductPurchased(string SKU) { return GetPurchaseDetails(SKU) != null; }
    public GooglePurchaseTemplate GetPurchaseDetails(string SKU) { return purchases.Find(p => p.SKU == SKU); }
}

public class AndroidInAppPurchaseManager
{
    public static AndroidInAppPurchaseManager Instance = new AndroidInAppPurchaseManager();

    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;
    public static event Action<BillingResult> ActionProductPurchased;
#pragma warning disable 67
    public static event Action<BillingResult> ActionProductConsumed;
#pragma warning restore 67

    public AndroidInventory inventory = new AndroidInventory();
    readonly List<string> Products = new List<string>();

    static AndroidInAppPurchaseManager()
    {
        Engine.Cleared += () =>
        {
            Instance = new AndroidInAppPurchaseManager();
            ActionBillingSetupFinished = null;
            ActionRetrieveProducsFinished = null;
            ActionProductPurchased = null;
            ActionProductConsumed = null;
        };
    }

    public void AddProduct(string SKU) { Products.Add(SKU); }

    public void loadStore(string base64EncodedPublicKey)
    {
        Debug.Log("Billing: connecting to the store");
        if (ActionBillingSetupFinished != null) ActionBillingSetupFinished(new BillingResult(true, 0, "Billing connected"));
    }

    /// <summary>The store lists the products asked for, with no price known here.</summary>
    public void retrieveProducDetails()
    {
        inventory.products = Products.ConvertAll(sku => new GoogleProductTemplate { SKU = sku, title = sku, LocalizedPrice = string.Empty });
        if (ActionRetrieveProducsFinished != null) ActionRetrieveProducsFinished(new BillingResult(true, 0, "Products loaded"));
    }

    /// <summary>Nothing is sold here: every purchase fails.</summary>
    public void purchase(string SKU)
    {
        Debug.Log("Billing: purchase of " + SKU + " refused, no payment can be made");
        if (ActionProductPurchased != null) ActionProductPurchased(new BillingResult(false, 3, "Billing unavailable"));
    }
}

public enum AN_LicenseRequestResult
{
    Licensed,
    NotLicensed,
    Retry
}

public class AN_LicenseManager
{
    public static readonly AN_LicenseManager Instance = new AN_LicenseManager();

    public static event Action<AN_LicenseRequestResult> OnLicenseRequestResult;

    static AN_LicenseManager()
    {
        Engine.Cleared += () => OnLicenseRequestResult = null;
    }

    /// <summary>No licence server can be reached: the answer is always NotLicensed.</summary>
    public void StartLicenseRequest(string base64EncodedPublicKey)
    {
        Debug.Log("Licence: request refused");
        if (OnLicenseRequestResult != null) OnLicenseRequestResult(AN_LicenseRequestResult.NotLicensed);
    }
}
