/*
 * Shows the remove-ads price and buys the item on click. Start initializes the no-ads store, and
 * once it is ready the callback fills in the localized price, skipping this when no price label is
 * assigned.
 */
using Evvezo.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace QuaroNor.TwistTheBall
{
    public class ItemRemoveAdsScript : MonoBehaviour
    {
        public Text textPrice;

        private void Start()
        {
            IAPNoAds.getinstance().init(() =>
            {
                if (textPrice != null)
                {
                    textPrice.text = IAPNoAds.getinstance().getLocalizedPrice();
                }
            });
        }

        public void onClickButtonBuy()
        {
            IAPNoAds.getinstance().onPurchaseItem();
            SoundManager.playDefaultSoundOnClick();
        }
    }
}
