// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing plug-in. A plain stand-in: no store
// is reached and NOTHING IS EVER PAID by it. Initialization answers on the next frame with the
// products added (prices from a small catalogue), or fails without network. Every purchase answers
// unpaid on the next frame (PaymentDeclined; ExistingPurchasePending while the product holds an
// unconfirmed transaction). The only way a product gets paid is a test's own call to
// TestStore.Pay; that transaction lives in this process's memory only.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { PurchasingUnavailable }
    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, SignatureInvalid,
        UserCancelled, PaymentDeclined, DuplicateTransaction, Unknown
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id { get; }
        public string storeSpecificId { get; }
        public ProductType type { get; }
        internal ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; }
        internal ProductMetadata(string price) { localizedPriceString = price; }
    }

    public class Product
    {
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool availableToPurchase { get; }
        public string receipt { get; internal set; }
        public bool hasReceipt => receipt != null;
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition, string price)
        {
            this.definition = definition;
            metadata = new ProductMetadata(price ?? "");
            availableToPurchase = price != null;
        }
    }

    public class ProductCollection
    {
        readonly List<Product> all;
        internal ProductCollection(List<Product> all) { this.all = all; }
        internal IEnumerable<Product> All => all;
        /// <summary>Null when no product has that id.</summary>
        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    /// <summary>What only a test may do: pay.</summary>
    public static class TestStore
    {
        /// <summary>The store holds a paid, not yet confirmed transaction for this product. Once the
        /// store is initialized the game finds it through products and hasReceipt; paid before
        /// initialization, it is delivered by initialization through ProcessPurchase.</summary>
        public static void Pay(string productId) => Store.Pay(productId);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => Store.Initialize(listener, builder);
    }

    /// <summary>The stand-in store: one per process, in memory.</summary>
    sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        /// <summary>Prices of the products the game sells.</summary>
        static readonly Dictionary<string, string> catalogue = new Dictionary<string, string>
        {
            ["net.welnetia.sekkyouojisan.gem01"] = "¥120",
            ["net.welnetia.sekkyouojisan.gem02"] = "¥360",
            ["net.welnetia.sekkyouojisan.gem03"] = "¥600",
            ["net.welnetia.sekkyouojisan.gem04"] = "¥1,200",
            ["net.welnetia.sekkyouojisan.gem05"] = "¥3,600",
            ["net.welnetia.sekkyouojisan.ads_removal"] = "¥360",
        };

        /// <summary>Paid transactions not yet confirmed, by product id (from TestStore.Pay only).</summary>
        static readonly Dictionary<string, string> unconfirmed = new Dictionary<string, string>();
        /// <summary>Confirmed non-consumables keep their receipt, by product id.</summary>
        static readonly Dictionary<string, string> owned = new Dictionary<string, string>();
        static Store current;

        readonly IStoreListener listener;
        public ProductCollection products { get; }

        Store(IStoreListener listener, ConfigurationBuilder builder)
        {
            this.listener = listener;
            products = new ProductCollection(builder.products
                .Select(d => new Product(d, catalogue.TryGetValue(d.id, out var price) ? price : null)).ToList());
        }

        internal static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => Engine.Post(() =>
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("IAP: initialize failed (no network)");
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            var store = new Store(listener, builder);
            current = store;
            Debug.Log($"IAP: initialized with {builder.products.Count} products");
            listener.OnInitialized(store, store);
            // Unfinished transactions are replayed, as the store does on every start.
            foreach (var p in store.products.All.ToList())
                if (owned.TryGetValue(p.definition.id, out var tx)) store.Deliver(p, tx);
            foreach (var p in store.products.All.ToList())
                if (unconfirmed.TryGetValue(p.definition.id, out var tx))
                {
                    store.Deliver(p, tx);
                    store.Process(p);
                }
        });

        internal static void Pay(string productId)
        {
            if (unconfirmed.ContainsKey(productId))
                throw new InvalidOperationException("The store already holds an unconfirmed transaction for " + productId);
            var tx = "FAKE." + Guid.NewGuid().ToString("N");
            unconfirmed[productId] = tx;
            Debug.Log($"IAP: TestStore.Pay {productId}: transaction {tx} paid, not yet confirmed");
            var p = current?.products.WithID(productId);
            if (p != null) current.Deliver(p, tx);
        }

        void Deliver(Product p, string tx)
        {
            p.transactionID = tx;
            p.receipt = JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                ["Store"] = "FakeStore", ["TransactionID"] = tx, ["ProductId"] = p.definition.id,
            });
        }

        void Process(Product p)
        {
            if (listener.ProcessPurchase(new PurchaseEventArgs(p)) == PurchaseProcessingResult.Complete) Confirm(p);
        }

        public void InitiatePurchase(Product product)
        {
            var reason = unconfirmed.ContainsKey(product.definition.id) ? PurchaseFailureReason.ExistingPurchasePending : PurchaseFailureReason.PaymentDeclined;
            Debug.Log($"IAP: purchase of {product.definition.id} started; answering unpaid ({reason})");
            Engine.Post(() => listener.OnPurchaseFailed(product, reason));
        }

        public void ConfirmPendingPurchase(Product product) => Confirm(product);

        void Confirm(Product p)
        {
            if (!unconfirmed.Remove(p.definition.id)) return;
            Debug.Log($"IAP: transaction {p.transactionID} of {p.definition.id} confirmed");
            // A confirmed consumable keeps its receipt until the app starts again, as in Unity IAP.
            if (p.definition.type != ProductType.Consumable) owned[p.definition.id] = p.transactionID;
        }

        public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;

        /// <summary>Apple's restore: re-delivers the non-consumables the store holds receipts for.</summary>
        public void RestoreTransactions(Action<bool> callback) => Engine.Post(() =>
        {
            bool online = Application.internetReachability != NetworkReachability.NotReachable;
            if (online)
                foreach (var p in products.All.Where(p => p.hasReceipt && p.definition.type != ProductType.Consumable).ToList())
                    Process(p);
            callback(online);
        });
    }
}
