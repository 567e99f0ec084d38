/*
 * Drives Google Play billing through the GoogleIAB plugin. Once Init has started billing,
 * billingSupportedEvent triggers an inventory query for the store SKUs. A successful query splits
 * the results into Products and PlayPassProduct, which PurchaseProduct, GetProductList and
 * GetPlayPassProduct read. A successful purchase is consumed at once, and only the consume
 * callback grants money or play passes and reports the purchase to FlurryDataHelper. OnEnable must
 * attach the handlers, or none of these steps after Init take place.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Prime31;

public class IAPHandlerAndroidGoogle : IAPHandlerGeneric
{
    /// <summary>
    /// Null until an inventory query succeeds; then it holds every returned SKU except the play
    /// pass, which goes to PlayPassProduct.
    /// </summary>
    public List<GoogleSkuInfo> Products;
    public GoogleSkuInfo PlayPassProduct;

    public IAPHandlerAndroidGoogle() {
    }

    public override void Init() {
        // Marked initialized right after GoogleIAB.init, so repeated calls do nothing; the product
        // query waits for billingSupportedEvent.
        if (!Initialized) {
            string encodedKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

            GoogleIAB.init( encodedKey );

            Initialized = true;

            Helpers.DebugLog("InAppManager --- IAP manager initlized");
        }
    }

    public override void PurchaseProduct(IAPItem product)
    {
        // A null Products means the inventory has not loaded, so the request is refused with an
        // error log rather than a user notification.
        if (product != null && Products != null)
        {
            GoogleSkuInfo skuInfo = Products.Find(p => p.productId.Equals(product.Identifier));

            // The play pass is kept out of Products, so Find returns null for it and the SKU must
            // come from PlayPassProduct.
            if (product.Identifier.Equals(PlayPassProduct.productId))
            {
                skuInfo = PlayPassProduct;
            }

            if (skuInfo != null)
            {
                Helpers.DebugLog("InAppManager --- purchase product " + skuInfo.productId);

                GoogleIAB.purchaseProduct(skuInfo.productId);
            } 
            else
            {
                // An identifier missing from the loaded SKUs gets the same notification as a
                // failed purchase.
                Singleton<NotificationManager>.Instance.ShowNotificationFailure(Localization.Localize("PURCHASE_FAIL_TITLE"), Localization.Localize("PURCHASE_FAIL_DESCRIPTION"));
            }
        }
        else
        {
            Debug.LogError("InAppManager --- purchase product is not a valid product!");
        }
    }

    public override IAPItem GetPlayPassProduct()
    {
        // Stays null until the inventory query has returned the play-pass SKU.
        if (PlayPassProduct != null)
        {
            return new IAPItem(PlayPassProduct.productId, PlayPassProduct.description, PlayPassProduct.price);
        }

        return null;
    }

    public override List<IAPItem> GetProductList()
    {
        List<IAPItem> list = new List<IAPItem>();
        
        if (Products != null) {
            foreach (var pr in Products) {
                // The store description becomes the item's Name; the price is the store's
                // formatted text.
                list.Add(new IAPItem(pr.productId, pr.description, pr.price));
            }
        }
        
        return list;
    }

    void RequestProductData()
    {
    
        Helpers.DebugLog("InAppManager --- RequestProductData");

        // Requests the seven pack SKUs and the play-pass SKU; results arrive in
        // queryInventorySucceededEvent or queryInventoryFailedEvent.
        GoogleIAB.queryInventory(new string[] { "fr.selrolor.fenvalin2015.pack1",
                                                "fr.selrolor.fenvalin2015.pack2",
                                                "fr.selrolor.fenvalin2015.pack3",
                                                "fr.selrolor.fenvalin2015.pack4",
                                                "fr.selrolor.fenvalin2015.pack5",
                                                "fr.selrolor.fenvalin2015.pack6",
                                                "fr.selrolor.fenvalin2015.pack7",
                                                "fr.selrolor.fenvalin2015.playpass1"});

    }
    
    public override void OnEnable(){
        // These subscriptions carry the whole flow; without them, no query starts and no purchase
        // is granted.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }
    
    public override void OnDisable()
    {
        // Remove all event handlers
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }
    
    #region event handlers
    void billingSupportedEvent()
    {
        Helpers.DebugLog("InAppManager --- billingSupportedEvent");
        RequestProductData();
    }
    
    
    void billingNotSupportedEvent( string error )
    {
        Helpers.DebugLog("InAppManager --- billingNotSupportedEvent: " + error);
    }
    
    
    void queryInventorySucceededEvent( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
    {
        Utils.logObject( purchases );
        Utils.logObject( skus );
        
        // Rebuilt on each successful query, so repeated queries do not pile up duplicates.
        Products = new List<GoogleSkuInfo>();
        
        foreach (GoogleSkuInfo sku in skus) {
            // Matched by substring; every other SKU becomes a buyable pack.
            if (sku.productId.Contains("fr.selrolor.fenvalin2015.playpass1"))
            {
                PlayPassProduct = sku;
            }
            else
            {
                Products.Add(sku);
            }
        }
        
        Helpers.DebugLog("InAppManager --- queryInventorySucceededEvent. total purchases: " + purchases.Count + ", total skus: " + skus.Count);
        foreach (GoogleSkuInfo p in Products) {
            Helpers.DebugLog(p.productId);
        }
    
        foreach (GooglePurchase pr in purchases) {
            Helpers.DebugLog("Purchased: " + pr.ToString());
        }
    
    }
    
    
    void queryInventoryFailedEvent( string error )
    {
        // Read through InAppManager.ConnectionFailed and cleared by ResetConnectionFailed.
        ConnectionFailed = true;
        Helpers.DebugLog("InAppManager --- queryInventoryFailedEvent: " + error);
    }
    
    void purchaseCompleteAwaitingVerificationEvent( string purchaseData, string signature )
    {
        Helpers.DebugLog("InAppManager --- purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }
    
    
    void purchaseSucceededEvent( GooglePurchase purchase )
    {
                
        // Consuming at once lets the same consumable be bought again; the goods are granted only
        // in consumePurchaseSucceededEvent.
        GoogleIAB.consumeProduct(purchase.productId);

        Helpers.DebugLog("InAppManager --- purchaseSucceededEvent: " + purchase);
    }

    void purchaseFailedEvent( string error, int code )
    {
        Singleton<NotificationManager>.Instance.ShowNotificationFailure(Localization.Localize("PURCHASE_FAIL_TITLE"), Localization.Localize("PURCHASE_FAIL_DESCRIPTION"));
        Helpers.DebugLog("InAppManager --- purchaseFailedEvent: " + error + ", code: " + code);
    }
    
    void consumePurchaseSucceededEvent( GooglePurchase purchase )
    {
        Helpers.DebugLog("InAppManager --- STARTED consumePurchaseSucceededEvent: " + purchase);

        int moneyFromPurchase = 0;

        // Money for each pack; the play pass and any unknown ID hit default and add 0. For
        // example, pack3 adds 110000.
        switch (purchase.productId)
        {
            case "fr.selrolor.fenvalin2015.pack1":
                moneyFromPurchase = 10000;
                break;
            case "fr.selrolor.fenvalin2015.pack2":
                moneyFromPurchase = 35000;
                break;
            case "fr.selrolor.fenvalin2015.pack3":
                moneyFromPurchase = 110000;
                break;
            case "fr.selrolor.fenvalin2015.pack4":
                moneyFromPurchase = 200000;
                break;
            case "fr.selrolor.fenvalin2015.pack5":
                moneyFromPurchase = 500000;
                break;
            case "fr.selrolor.fenvalin2015.pack6":
                moneyFromPurchase = 800000;
                break;
            case "fr.selrolor.fenvalin2015.pack7":
                moneyFromPurchase = 1800000;
                break;
            default:
                break;
        }

        // Runs for every consumed purchase, play pass included, before the grant; it increments
        // and saves InAppBoughtCount.
        Singleton<FlurryDataHelper>.Instance.SuccessfulPurchase(purchase.productId);

        if (purchase.productId == PlayPassProduct.productId)
        {
            // The play-pass count is set to 3, not added to, then saved.
            Singleton<GameDataManager>.Instance.MultiplayerStateData.PlayPassAvailable = 3;
            Singleton<GameDataManager>.Instance.MultiplayerStateData.SaveDynamicData();
            TournamentPlayPanel.Instance.PurchaseSuccessful = true;
        }
        else
        {
            // Saved right after the addition so the grant survives a restart.
            Singleton<GameDataManager>.Instance.PlayerStateData.Money += moneyFromPurchase;
            Singleton<GameDataManager>.Instance.PlayerStateData.SaveDynamicData();
        }

        Helpers.DebugLog("InAppManager --- FINISHED consumePurchaseSucceededEvent: " + purchase);
    }
    
    void consumePurchaseFailedEvent( string error )
    {
        // Only notifies and logs; nothing is granted.
        Singleton<NotificationManager>.Instance.ShowNotificationFailure(Localization.Localize("PURCHASE_FAIL_TITLE"), Localization.Localize("PURCHASE_FAIL_DESCRIPTION"));
        Helpers.DebugLog("InAppManager --- consumePurchaseFailedEvent: " + error);
    }

    #endregion
}
