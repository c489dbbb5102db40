/*
 * Connects to Android in-app billing, registers the purchasable products and tracks whether they
 * are owned. Init first compares a double MD5 of the configured public key with a stored hex
 * digest. It then adds every IAPid except the default items and two free scopes as a product,
 * hooks the billing events and loads the store. OnBillingConnected requests product details, and
 * OnRetriveProductsFinised sets Loaded or the error fields that callers poll. CheckIAP decides
 * ownership from the inventory and an offline flag in PlayerDataManager, calling Cheater when
 * these disagree or an order id has the wrong shape.
 */
using System;
using I2.Loc;
using UnityEngine;
using System.Text.RegularExpressions;

public class ShopManager : Singleton<ShopManager>
{
    public bool Loaded = false;
    public bool ErrorLoading = false;
    public string ErrorMessage;
    public Action Purchased;

    private const string d = "ShopManager ";
    private const string base64secretkey = "C8070B3E3B856DE814827977A3EA73C8";

    /// <summary>
    /// Member names are sent as product ids, so renaming a member changes its SKU. Weapons start
    /// each category at a multiple of 20, attachments at 1000 and scopes at 2000, and the default
    /// entries sit inside or below these ranges.
    /// </summary>
    public enum IAPid
    {
        //Default Items
        defaultGrenade = -3,
        defaultMedkit = -4,

        //| Weapon Categories
        //: Assault Rifle
        weapon_ar_ak47 = 0,
        weapon_ar_famasg2,
        weapon_ar_gewehr36compact,
        weapon_ar_hk417,
        defaultHeavyWeapon,
        weapon_ar_m4a1,
        weapon_ar_scarl,
        weapon_ar_scarh,
        weapon_ar_sg551,
        weapon_ar_type89,

        //: Shotgun
        weapon_sg_aa12 = 20,
        weapon_sg_m1014,
        weapon_sg_remington870,
        weapon_sg_saiga12,

        //: Machine gun
        weapon_mg_hk21 = 40,
        weapon_mg_l86a1,
        weapon_mg_m14,
        weapon_mg_mg4,
        weapon_mg_rpk,
        weapon_mg_m249,

        //: Submachine gun
        weapon_smg_krisssuperv = 60,
        weapon_smg_mp5,
        weapon_smg_p90,
        weapon_smg_ump45,
        weapon_smg_skorpion,
        weapon_smg_mp7,

        //:Pistol
        weapon_p_cz75 = 80,
        weapon_p_deserteagle,
        defaultLightWeapon,
        weapon_p_k5,
        weapon_p_beretta92,
        weapon_p_beretta92d,
        weapon_p_m1911,
        weapon_p_makarovpistol,

        //:snyper rifle
        weapon_sr_l96a1 = 100,
        weapon_sr_cz700,
        weapon_sr_sr25,


        //| Attachment
        attachment_silencer = 1000,
        attachment_grenade_launcher,
        attachment_laser_pointer,

        //| Scope
        scope_iron = 2000,
        scope_optical,
        scope_cp70301,
        scope_pdp2st,
        scope_acog,
    }

    //-<Handshake with Android for purchase
    public void Init()
    {
        ErrorLoading = false;
        ErrorMessage = String.Empty;
        Debug.Log("ShopManager Init shop");

        if (!CheckHash(AndroidNativeSettings.Instance.base64EncodedPublicKey, base64secretkey))
        {
            Debug.Log("ShopManager Hash problem");
            PlayServices.GetInstance().AnalyticsSendEvent("Shop", "Base64key problem", AndroidNativeSettings.Instance.base64EncodedPublicKey);
            PlayServices.GetInstance().HideLoader();
            return;
        }

        // Any member whose name contains "default" is skipped, as are scope_iron and
        // scope_optical, which CheckIAP also treats as always owned.
        foreach (var IAPitem in Enum.GetValues(typeof(IAPid)))
        {
            if (!IAPitem.ToString().Contains("default") && ((IAPid)IAPitem) != IAPid.scope_iron && ((IAPid)IAPitem) != IAPid.scope_optical)
                AndroidInAppPurchaseManager.Instance.AddProduct(IAPitem.ToString());
        }

        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        // The setup handler unsubscribes itself after one call; the other two stay hooked until
        // OnDestroy.
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;

        Debug.Log("ShopManager Try to connect");
        AndroidInAppPurchaseManager.Instance.loadStore(AndroidNativeSettings.Instance.base64EncodedPublicKey);
    }

    //-<Google security RSA
    private bool CheckHash(string key, string secretkey)
    {
        Debug.Log(d + key);
        Debug.Log(d + secretkey);
        var md5Hasher = System.Security.Cryptography.MD5.Create();
        // The key's ASCII bytes are hashed, then the 16-byte digest is hashed again. The result is
        // written as 32 uppercase hex digits and compared with secretkey by exact, case-sensitive
        // string equality.
        var data = md5Hasher.ComputeHash(System.Text.Encoding.ASCII.GetBytes(key));
        data = md5Hasher.ComputeHash(data);

        var sBuilder = new System.Text.StringBuilder();
        for (var i = 0; i < data.Length; i++)
        {
            var hex = data[i].ToString("X2");
            sBuilder.Append(hex);
        }

        Debug.Log(d + sBuilder.ToString());
        return sBuilder.ToString() == secretkey;
    }

    private void OnDestroy()
    {
        AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;
    }

    private void OnBillingConnected(BillingResult result)
    {
        AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

        if (result.isSuccess)
        {
            Debug.Log("ShopManager Shop connected");
            //shop is loaded lets continue and load shop items from store
            LoadInventory();
        }
        else
        {
            ErrorLoading = true;
            ErrorMessage = result.response.ToString() + " " + result.message;
            Debug.Log("ShopManager Shop loading error " + result.message);
        }
    }

    private void LoadInventory()
    {
        Debug.Log("ShopManager Load shop items");
        AndroidInAppPurchaseManager.Instance.retrieveProducDetails();
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
    }

    private void OnRetriveProductsFinised(BillingResult result)
    {
        // The handler removes itself at once, so each LoadInventory call gets one result.
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;

        if (result.isSuccess)
        {
            Debug.Log(d + AndroidInAppPurchaseManager.Instance.inventory.purchases.Count + " items loaded");
            Loaded = true;
        }
        else
        {
            ErrorLoading = true;
            ErrorMessage = result.response.ToString() + " " + result.message;
            Debug.Log("ShopManager Items loading error " + result.message);
        }
    }

    public void Purchase(string SKU)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            AndroidMessage.Create("No internet connection!", "You can buy items only in online");
            return;
        }

        // The license result only reports to analytics; it does not block the purchase started
        // below.
        AN_LicenseManager.OnLicenseRequestResult += License;
        AN_LicenseManager.Instance.StartLicenseRequest(AndroidNativeSettings.Instance.base64EncodedPublicKey);
        PlayServices.GetInstance().ShowLoader("Purchase process...");
        AndroidInAppPurchaseManager.Instance.purchase(SKU);
    }

    private void License(AN_LicenseRequestResult result)
    {
        if (result != AN_LicenseRequestResult.Licensed)
            PlayServices.GetInstance().AnalyticsSendEvent("App", "Licensing problem");
    }

    private void OnProductPurchased(BillingResult result)
    {
        PlayServices.GetInstance().HideLoader();

        if (result.isSuccess)
        {
            // The order id must match the whole pattern: three word characters, any one character,
            // then three groups of four digits each followed by a hyphen, then five digits. A
            // partial match gives a shorter Value, so the comparison fails.
            if (Regex.Match(result.purchase.orderId, @"\w{3}.(\d{4}-){3}\d{5}").Value == result.purchase.orderId)
                PlayServices.GetInstance().AnalyticsSendEvent("Shop", "PurchaseComplete " + result.purchase.SKU + " " + result.purchase.orderId);
            else
            {
                PlayServices.GetInstance().AnalyticsSendEvent("Shop", "Purchase Cheating");
                Cheater();
            }

            Debug.Log("ShopManager purchased " + result.purchase.ToString());
            // Listeners are told of the purchase, and the inventory is reloaded so that CheckIAP
            // sees the new item.
            if (Purchased != null) Purchased();
            LoadInventory();
        }
        else
        {
            PlayServices.GetInstance().AnalyticsSendEvent("Shop", "PurchaseFailed " + result.message);
            Debug.Log("ShopManager purchase failed " + result.message);
        }
    }

    private void OnProductConsumed(BillingResult result)
    {
    }

    /// <summary>
    /// Returns the first product with that SKU from the loaded inventory, or the type's default
    /// when none matches.
    /// </summary>
    public GoogleProductTemplate GetIAPinfo(string SKU)
    {
        return AndroidInAppPurchaseManager.Instance.inventory.products.Find(query => query.SKU == SKU);
    }

    /// <summary>
    /// Free items answer true first. Before the store has loaded, the stored offline flag is used
    /// only when there is no network; with a network but no store, the answer is false.
    /// </summary>
    public bool CheckIAP(string key)
    {
        if (key.Contains("default"))
            return true;

        if (key == IAPid.scope_iron.ToString() || key == IAPid.scope_optical.ToString())
            return true;


        if (!ShopManager.GetInstance().Loaded)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return PlayerDataManager.GetOfflinePurchase(key);
            return false;
        }

        // Owned in the inventory with a well-formed order id, the item counts as bought. When
        // online, the offline flag is set once so the item stays available without a network.
        if (AndroidInAppPurchaseManager.Instance.inventory.IsProductPurchased(key) &&
            Regex.Match(AndroidInAppPurchaseManager.Instance.inventory.GetPurchaseDetails(key).orderId, @"\w{3}.(\d{4}-){3}\d{5}").Value ==
            AndroidInAppPurchaseManager.Instance.inventory.GetPurchaseDetails(key).orderId)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable && !PlayerDataManager.GetOfflinePurchase(key))
            {
                PlayerDataManager.SetOfflinePurchase(key, true);
                PlayServices.GetInstance().AnalyticsSendEvent("Shop", "UnlockItem_" + key + " " + AndroidInAppPurchaseManager.Instance.inventory.GetPurchaseDetails(key).orderId);
            }

            return true;
        }

        // If the item is not owned in the loaded inventory while online, yet is flagged as bought
        // offline, the flag is cleared and Cheater is called.
        if (Application.internetReachability != NetworkReachability.NotReachable && PlayerDataManager.GetOfflinePurchase(key))
        {
            PlayServices.GetInstance().AnalyticsSendEvent("Shop", "IAP Cheating");
            Cheater();
            PlayerDataManager.SetOfflinePurchase(key, false);
        }

        return false;
    }

    private void Cheater()
    {
        AndroidDialog.Create("Cheater!", "Stop cheating, please. \n PS All you progress now deleted");
        PlayerDataManager.Exterminatus();
    }
}
