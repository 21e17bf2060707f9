/*
 * Shows one diamond pack in the diamond store and starts its purchase. setData writes the amount
 * and price and picks one of three icons by index: 0 shows the first child, 1 the second, and any
 * other index the third. A click registers the open store dialog as a purchase observer, then asks
 * the dialog's IAP manager to buy the pack's product id. Registration ignores duplicates, so
 * repeated clicks do not add the dialog twice.
 */
using Lean.Localization;
using QuaroNor.Parse;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace QuaroNor.UI
{
    public class ItemBuyDiamond : MonoBehaviour
    {
        public Text textValue;
        public Text textPrice;
        public GameObject iconGroups;

        internal ItemBuyDiamonData data;

        public void setData(ItemBuyDiamonData data)
        {
            this.data = data;
            textValue.text = "X" + data.diamond;
            textPrice.text = data.priceString;
            if (data.index == 0)
            {
                iconGroups.transform.GetChild(0).gameObject.SetActive(true);
                iconGroups.transform.GetChild(1).gameObject.SetActive(false);
                iconGroups.transform.GetChild(2).gameObject.SetActive(false);
            }
            else if (data.index == 1)
            {
                iconGroups.transform.GetChild(0).gameObject.SetActive(false);
                iconGroups.transform.GetChild(1).gameObject.SetActive(true);
                iconGroups.transform.GetChild(2).gameObject.SetActive(false);
            }
            else
            {
                iconGroups.transform.GetChild(0).gameObject.SetActive(false);
                iconGroups.transform.GetChild(1).gameObject.SetActive(false);
                iconGroups.transform.GetChild(2).gameObject.SetActive(true);
            }
        }

        public void onClickButtonBuy()
        {
            SoundManager.playDefaultSoundOnClick();
            PurchaseListener.register(FindObjectOfType<DialogDiamondStoreScript>());
            // Needs the store dialog to be loaded.
            FindObjectOfType<DialogDiamondStoreScript>().getIAPManager().OnPurchaseClicked(data.productId);
        }
    }
}
