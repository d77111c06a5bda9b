// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that knows the products the game registers and answers on a later frame; purchases go unpaid unless StoreStandIn.PayPurchases is set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { UserCancelled, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }
    public static class GooglePlay { public const string Name = "GooglePlay"; }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    /// <summary>Store-specific product ids, keyed by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> _idsByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores) { foreach (string store in stores) _idsByStore[store] = id; }
        internal string For(string store) { return store != null && _idsByStore.TryGetValue(store, out string id) ? id : null; }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return _idsByStore.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type) { return AddProduct(id, type, null); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            products.Add(new ProductDefinition(id, storeIDs?.For(StoreStandIn.StoreName()) ?? id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type) { this.id = id; this.storeSpecificId = storeSpecificId; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
        public string isoCurrencyCode { get; }
        public decimal localizedPrice { get; }

        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString; localizedTitle = title; localizedDescription = description; isoCurrencyCode = currencyCode; this.localizedPrice = localizedPrice;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }

        /// <summary>
        /// Every registered product is offered for sale in this stub; in Unity availableToPurchase
        /// is false for products the store did not return.
        /// </summary>
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        private readonly List<Product> _products;

        internal ProductCollection(List<Product> products) { _products = products; }

        public Product WithID(string id) { return _products.Find(p => p.definition.id == id || p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }

        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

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
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = builder.products.ConvertAll(d => new Product(d, StoreStandIn.MetadataFor(d.id)));
            var store = new StandInStore(listener, new ProductCollection(products));
            // Initialization always succeeds here, so OnInitializeFailed is never called; Unity
            // reports failures such as an unavailable store through it.
            Engine.Later(() => listener.OnInitialized(store, store));
        }
    }

    // One store session per Initialize: the controller and the extensions the listener is handed.
    internal class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener _listener;

        public ProductCollection products { get; }

        public StandInStore(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }

        public void InitiatePurchase(Product product)
        {
            StoreStandIn.Purchases.Add(product.definition.id);
            Engine.Later(() => {
                // The result of ProcessPurchase is ignored in this stub; in Unity a Pending result
                // keeps the transaction open, and it is delivered again later.
                if (StoreStandIn.PayPurchases) _listener.ProcessPurchase(new PurchaseEventArgs(product));
                else _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            });
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T extension ? extension : default(T); }

        // Nothing was bought before, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) { Engine.Later(() => callback?.Invoke(true)); }
    }

    /// <summary>Test-facing settings of the store stand-in.</summary>
    public static class StoreStandIn
    {
        public const decimal DefaultPrice = 0.99m;

        /// <summary>When true, purchases are paid and reach ProcessPurchase; otherwise they fail as PaymentDeclined.</summary>
        public static bool PayPurchases;
        /// <summary>Prices by product id, in US dollars; products not listed cost DefaultPrice.</summary>
        public static readonly Dictionary<string, decimal> Prices = new Dictionary<string, decimal>();
        /// <summary>Product ids of every purchase the game started, in order.</summary>
        public static readonly List<string> Purchases = new List<string>();


        static StoreStandIn() { Engine.Resetting += Reset; }

        /// <summary>Unpaid, default prices, nothing pending. Engine.Reset calls it too.</summary>
        public static void Reset()
        {
            PayPurchases = false;
            Prices.Clear(); Purchases.Clear();
        }

        // The store of the platform the player runs on picks the id of a platform-dependent product.
        internal static string StoreName()
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer: case RuntimePlatform.OSXPlayer: return AppleAppStore.Name;
                case RuntimePlatform.Android: return GooglePlay.Name;
                default: return null;
            }
        }

        internal static ProductMetadata MetadataFor(string id)
        {
            decimal price = Prices.TryGetValue(id, out decimal set) ? set : DefaultPrice;
            // The title is the product id, the description is empty and the currency is always USD
            // here, not the store's localized values.
            return new ProductMetadata("$" + price.ToString("0.00", CultureInfo.InvariantCulture), id, string.Empty, "USD", price);
        }

    }
}
