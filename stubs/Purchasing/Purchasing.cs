// Stand-in for Unity IAP (UnityEngine.Purchasing), a billing stand-in: it initialises with the products asked for, priced from StandInStore's catalogue; a purchase answers unpaid unless StandInStore.approve was called for it; restore finds nothing. Answers come after the current frame, as the store's do.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    /// <summary>
    /// This enum is empty here, so OnInitializeFailed can never be given a reason, and
    /// initialisation here never fails. Unity's enum has values such as PurchasingUnavailable,
    /// NoProductsAvailable and AppNotKnown.
    /// </summary>
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { UserCancelled }
    public enum PurchaseProcessingResult { Complete }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>();
    }

    public interface IAppleExtensions
    {
        void RestoreTransactions(Action<bool> callback);
    }

    // The stand-in store's own surface (not Unity's), set by the host and the tests.
    public static class StandInStore
    {
        const decimal DEFAULT_PRICE = 0m;
        const string DEFAULT_PRICE_STRING = "$0.00";
        private static readonly Dictionary<string, KeyValuePair<decimal, string>> prices = new Dictionary<string, KeyValuePair<decimal, string>>();
        private static readonly List<string> approved = new List<string>();

        // Stand-in only: no prices set, no approvals left by an earlier session.
        public static void standInReset()
        {
            prices.Clear();
            approved.Clear();
        }

        public static void setPrice(string productId, decimal price, string priceString)
        {
            prices[productId] = new KeyValuePair<decimal, string>(price, priceString);
        }

        // The next purchase of this product is paid (one approval per purchase).
        public static void approve(string productId)
        {
            approved.Add(productId);
        }

        internal static ProductMetadata metadata(string productId)
        {
            KeyValuePair<decimal, string> price;
            return prices.TryGetValue(productId, out price) ? new ProductMetadata(price.Key, price.Value) : new ProductMetadata(DEFAULT_PRICE, DEFAULT_PRICE_STRING);
        }

        internal static bool takeApproval(string productId)
        {
            return approved.Remove(productId);
        }
    }

    public class StandardPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            // The module argument is ignored, and each call returns a fresh, empty builder.
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is ignored here, while Unity's ProductDefinition keeps it. Adding an id
        /// a second time replaces its earlier definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.definitions.Select(d => new Product(d, StandInStore.metadata(d.id))).ToArray();
            SdkStandIn.later(() =>
            {
                Debug.Log("IAP: initialized with " + products.Length + " products");
                listener.OnInitialized(new StoreController(listener, products), new ExtensionProvider());
            });
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }

        internal ProductDefinition(string id)
        {
            this.id = id;
        }
    }

    public class ProductMetadata
    {
        public decimal localizedPrice { get; private set; }
        public string localizedPriceString { get; private set; }

        internal ProductMetadata(decimal price, string priceString)
        {
            localizedPrice = price;
            localizedPriceString = priceString;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        /// <summary>
        /// This is always true here; in Unity it reflects whether the store returned the product as
        /// purchasable.
        /// </summary>
        public bool availableToPurchase { get { return true; } }

        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

    internal class StoreController : IStoreController
    {
        private readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, Product[] all)
        {
            this.listener = listener;
            products = new ProductCollection(all);
        }

        public void InitiatePurchase(Product product)
        {
            SdkStandIn.later(() =>
            {
                if (StandInStore.takeApproval(product.definition.id))
                {
                    Debug.Log("IAP: purchase of " + product.definition.id + " approved");
                    // The PurchaseProcessingResult that the listener returns is ignored, so a
                    // purchase cannot stay pending here the way Unity allows.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    Debug.Log("IAP: purchase of " + product.definition.id + " not paid");
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                }
            });
        }
    }

    internal class ExtensionProvider : IExtensionProvider, IAppleExtensions
    {
        public T GetExtension<T>()
        {
            return (T)(object)this;
        }

        public void RestoreTransactions(Action<bool> callback)
        {
            Debug.Log("IAP: restore transactions, nothing to restore");
            SdkStandIn.later(() => callback(true));
        }
    }
}
