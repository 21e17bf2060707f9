/*
 * Wraps Unity IAP for diamond packs. A static product list is filled from a saved PlayerPrefs
 * string or from three defaults, and init registers every listed id as a consumable before
 * starting UnityPurchasing. The store then calls back into OnInitialized, ProcessPurchase or
 * OnPurchaseFailed. Purchasing, price listing and iOS restore all use the controller and
 * extensions captured on initialization, so init must succeed before any of them is used. A
 * completed purchase credits diamonds, notifies PurchaseListener and fires the optional done
 * callback.
 */
using System;
using System.Collections.Generic;
using QuaroNor;
using UnityEngine;
using UnityEngine.Purchasing;

public class IAPDiaMondManager : IStoreListener
{
    /// <summary>
    /// Shared by all instances. It must be filled by loadProductsFromLocal or loadDefaultProducts
    /// before init, because init registers only the ids present at that moment.
    /// </summary>
    public static List<IAPProduct> products = new List<IAPProduct>();

    private IStoreController controller;
    private IExtensionProvider extensions;
    private Action onInitialized;
    private Action onInitializeFailed;
    private Action onProcessPurchaseDone;

    /// <summary>
    /// Falls back to the defaults when nothing is saved or when the saved string parses to an empty
    /// list; otherwise the parsed list replaces the static list.
    /// </summary>
    public static void loadProductsFromLocal(){
        string prefs = PlayerPrefs.GetString("iap_products");
        if(!string.IsNullOrEmpty(prefs)){
            List<IAPProduct> list = IAPProduct.parse(prefs);
            Debug.Log("loadProductsFromLocal count = " + list.Count);
            if(list.Count == 0){
                IAPDiaMondManager.loadDefaultProducts();
            }else{
                IAPDiaMondManager.products = list;
            }
        }else{
            IAPDiaMondManager.loadDefaultProducts();
        }
    }

    /// <summary>
    /// Appends to the current list. Each id is the Android app id plus a pack suffix, and
    /// ProcessPurchase later parses the last dot-segment of that id.
    /// </summary>
    public static void loadDefaultProducts()
    {
        products.Add(new IAPProduct(Constant.ANDROID_APP_ID + ".diamondpack.100",100));
        products.Add(new IAPProduct(Constant.ANDROID_APP_ID + ".diamondpack.500",400));
        products.Add(new IAPProduct(Constant.ANDROID_APP_ID + ".diamondpack.1000",1000));
    }

    /// <summary>
    /// The callbacks are stored before Initialize so they are in place when the store answers
    /// asynchronously; onProcessPurchaseDone may be null.
    /// </summary>
    public void init(Action onInitialized, Action onInitializeFailed, Action onProcessPurchaseDone = null)
    {
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        for (int i = 0; i < products.Count; i++)
        {
            builder.AddProduct(products[i].productId, ProductType.Consumable);
        }

        this.onInitialized = onInitialized;
        this.onInitializeFailed = onInitializeFailed;
        this.onProcessPurchaseDone = onProcessPurchaseDone;

        UnityPurchasing.Initialize(this, builder);
    }
    #region IStoreListener
    /// <summary>
    /// Keeps the controller and extensions. IsInitialized checks both, so BuyProductID refuses
    /// purchases until this has run.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;
        if (this.onInitialized != null)
        {
            this.onInitialized();
        }
    }

    
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed");
        if (this.onInitializeFailed != null)
        {
            this.onInitializeFailed();
        }
    }

    public delegate void OnComplete(bool isSuccess);

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        string productId = e.purchasedProduct.definition.id;
        RubyAnalytics.logEventActionLabel("diamond_purchase", "package", productId,"state","success");

        // Takes the text after the last dot, so "...diamondpack.1000" yields "1000" and credits
        // 1000 diamonds. The amount comes from the id, not from IAPProduct.value, and a
        // non-numeric suffix makes Int32.Parse throw before anything is credited.
        string lastPathSegment = productId.Substring(productId.LastIndexOf(".") + 1);
        int diamond = Int32.Parse(lastPathSegment);
        Diamond.updateUserDiamond(diamond);

        GameObject.FindObjectOfType<SoundManager>().playPurchaseSuccessSound();
        PurchaseListener.notifyOnPurchaseSuccess(productId);
        if (this.onProcessPurchaseDone != null)
        {
            this.onProcessPurchaseDone();
        }
        //Send Achievement ------------------
        if (CloudOnce.Achievements.first_purchase.getLocalLevel() == 0)
        {
            AchievementHelper.unlockAchievement("first_purchase");
        }

        // Complete tells Unity IAP the consumable has been delivered, so the store does not hand
        // it back again as pending.
        return PurchaseProcessingResult.Complete;
    }

    internal void restorePurchasesIOS(OnComplete onComplete)
    {
        // Passes the bool from RestoreTransactions straight to onComplete. It depends on the
        // extensions set in OnInitialized.
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result => onComplete(result));
    }



    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log("OnPurchaseFailed" + p.ToString());
        PurchaseListener.notifyOnPurchaseFailure(i, p);
    }
    #endregion

    /// <summary>
    /// Builds one entry for each store product whose id matches a listed IAPProduct, pairing its
    /// diamond value with the store's localized price. The index is the product's position in
    /// controller.products.all, and multiples is always 1. Reads controller, so OnInitialized must
    /// have run first.
    /// </summary>
    public List<QuaroNor.UI.ItemBuyDiamonData> getListItemData()
    {
        List<QuaroNor.UI.ItemBuyDiamonData> itemBuyDiamonDatas = new List<QuaroNor.UI.ItemBuyDiamonData>();
        for (int i = 0; i < this.controller.products.all.Length; i++)
        {
            Product item = this.controller.products.all[i];
            string productId = item.definition.id;
            foreach (IAPProduct productItem in products)
            {
                if (productId.Equals(productItem.productId))
                {
                    QuaroNor.UI.ItemBuyDiamonData itemData = new QuaroNor.UI.ItemBuyDiamonData(productItem.value, 1,(float)item.metadata.localizedPrice, item.metadata.localizedPriceString, productId, i);
                    itemBuyDiamonDatas.Add(itemData);
                }
            }
        }
        return itemBuyDiamonDatas;
    }

    public void OnPurchaseClicked(string productId)
    {
        this.BuyProductID(productId);
    }



    /// <summary>
    /// When the manager is not initialized, or the product is unknown or unavailable, it only logs
    /// and returns. Otherwise the outcome arrives later through ProcessPurchase or
    /// OnPurchaseFailed.
    /// </summary>
    private void BuyProductID(string productId)
    {
        if (this.IsInitialized())
        {
            Product product = this.controller.products.WithID(productId);
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // Logged as "open" here; ProcessPurchase logs "success" for the same id.
                RubyAnalytics.logEventActionLabel("diamond_purchase", "package", productId,"state","open");
                this.controller.InitiatePurchase(product);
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

    private bool IsInitialized()
    {
        return this.controller != null && this.extensions != null;
    }
}
