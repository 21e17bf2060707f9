/*
 * Runs the single non-consumable remove-ads purchase through Unity IAP and records ownership in
 * PlayerPrefs. A lazily created singleton is initialized with a callback, and Unity IAP then calls
 * back into OnInitialized, ProcessPurchase and the failure handlers. onPurchaseItem starts a
 * purchase only once OnInitialized has stored the controller and extensions. ProcessPurchase then
 * sets the flag read by noAdsIsActive, hides the shop row, plays a sound for purchases started
 * here and unlocks the first-purchase achievement.
 */
using System;
using Pathfinding.Serialization.JsonFx;
using UnityEngine;
using UnityEngine.Purchasing;
using QuaroNor.TwistTheBall;

namespace QuaroNor
{
    public class IAPNoAds : IStoreListener
    {
        private static IAPNoAds instance;
        /// <summary>
        /// The product id is the Android app id plus ".adfree". The same string is registered with
        /// the builder and looked up in the controller.
        /// </summary>
        private string productId = Constant.ANDROID_APP_ID + ".adfree";
        private IStoreController controller;
        private IExtensionProvider extensions;
        /// <summary>
        /// Set only when onPurchaseItem starts a purchase. A purchase delivered without a click,
        /// such as one restored at startup, grants the item without the success sound.
        /// </summary>
        private bool needPlaySound;
        private Action initCallback;

        /// <summary>
        /// PlayerPrefs key holding 1 once the item is bought; when the key is absent, the default 0
        /// means not bought.
        /// </summary>
        private static string KEY_BUY_ITEM = "NO_ADS_ACTIVE";

        private IAPNoAds()
        {
        }

        public static IAPNoAds getinstance()
        {
            if (instance == null)
            {
                instance = new IAPNoAds();
            }

            return instance;
        }

        public void init(Action initCallback)
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
            builder.AddProduct(productId, ProductType.NonConsumable);
            UnityPurchasing.Initialize(this, builder);
            this.initCallback = initCallback;
        }


        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            Debug.Log("xxx OnInitialized");
            this.controller = controller;
            this.extensions = extensions;
            // The restore result is ignored; restored purchases arrive through ProcessPurchase.
            extensions.GetExtension<IAppleExtensions>().RestoreTransactions(result =>
            {
            });
            if (initCallback != null)
            {
                initCallback();
            }
        }

        public string getLocalizedPrice()
        {
            // Needs OnInitialized to have run first, which is why it is read from the init
            // callback.
            return controller.products.WithID(productId).metadata.localizedPriceString;
        }


        public void onPurchaseItem()
        {
            Debug.Log("xxx onPurchaseItem 1");

            if (IsInitialized())
            {
                Debug.Log("xxx2 onPurchaseItem 1");

                Product product = controller.products.WithID(productId);

                if (product != null && product.availableToPurchase)
                {
                    RubyAnalytics.logEventAction("ad_free_purchase", "state", "open");
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    controller.InitiatePurchase(product);
                    needPlaySound = true;
                }
                else
                {
                    Debug.Log(
                        "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("xxxOnInitializeFailed");
        }

        public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            Debug.Log("xxxOnPurchaseFailed");
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            RubyAnalytics.logEventAction("ad_free_purchase", "state", "success");
            Debug.Log("xxx ProcessPurchase");
            PlayerPrefs.SetInt(KEY_BUY_ITEM, 1);
            //hide button remove ads
            

            try
            {
                // FindObjectOfType returns null when no shop is loaded; the empty catch absorbs
                // the resulting exception so granting continues.
                GameObject.FindObjectOfType<QuaroNor.UI.ShopScript>().removeItemNoAds();
            }
            catch
            {
            }

            if (needPlaySound)
            {
                GameObject.FindObjectOfType<SoundManager>().playPurchaseSuccessSound();
                needPlaySound = false;
            }

            if (CloudOnce.Achievements.first_purchase.getLocalLevel() == 0)
            {
                AchievementHelper.unlockAchievement("first_purchase");
            }
            
            // Complete tells Unity IAP the purchase is finished and need not be delivered again.
            return PurchaseProcessingResult.Complete;
        }

        private bool IsInitialized()
        {
            return controller != null && extensions != null;
        }

        public static bool noAdsIsActive()
        {
            return PlayerPrefs.GetInt(KEY_BUY_ITEM, 0) == 1;
        }
    }
}
