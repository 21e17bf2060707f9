/*
 * Holds one diamond-shop entry built by IAPDiaMondManager.getListItemData: the diamond count, a
 * multiplier passed as 1, the numeric price and localized price text, the store product id, and
 * its index in the store's product array.
 */
using UnityEngine;
using UnityEngine.Purchasing;

namespace QuaroNor
{
    namespace UI
    {
        public class ItemBuyDiamonData
        {
            public int diamond;
            public float multiples = 1f;
            public float price;
            public string priceString;
            public string productId;
            public int index;

            public ItemBuyDiamonData(int diamonds, float multiples, float price, string currencyUnit, string productId, int index)
            {
                this.diamond = diamonds;
                this.multiples = multiples;
                this.price = price;
                // The currencyUnit argument holds the localized price string.
                this.priceString = currencyUnit;
                this.productId = productId;
                this.index = index;
            }
        }
    }
}
