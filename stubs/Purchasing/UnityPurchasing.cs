// Stand-in for Unity IAP (UnityEngine.Purchasing): the store starts with the products asked for and answers every
// purchase unpaid (OnPurchaseFailed). Only a test may set StandardPurchasingModule.TestPaysNextPurchase, after which
// the next purchase of a known product is paid (ProcessPurchase).
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IExtensionProvider { }

    public class ProductDefinition
    {
        public string id { get; private set; }

        public ProductDefinition(string id) { this.id = id; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }

        /// <summary>
        /// Product carries only its definition id; Unity IAP's Product also exposes metadata, a
        /// receipt and availability.
        /// </summary>
        public Product(string id) { definition = new ProductDefinition(id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        // Test switch: the next purchase is paid. Nothing in the game or the player sets it.
        public static bool TestPaysNextPurchase;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Subscribe() { Engine.OnReset += () => TestPaysNextPurchase = false; }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        /// <summary>
        /// The product type is dropped here, while Unity IAP keeps it on the product's definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new Product(id)); return this; }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store { listener = listener, products = builder.products };
            // OnInitialized comes at once, inside Initialize, and OnInitializeFailed never comes;
            // Unity IAP answers later, once the store replies, and may report failure.
            listener.OnInitialized(store, store);
        }

        class Store : IStoreController, IExtensionProvider
        {
            public IStoreListener listener;
            public List<Product> products;

            public void InitiatePurchase(string productId)
            {
                Product product = products.Find(p => p.definition.id == productId);
                if (product == null)
                {
                    listener.OnPurchaseFailed(new Product(productId), PurchaseFailureReason.ProductUnavailable);
                }
                else if (!StandardPurchasingModule.TestPaysNextPurchase)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
                else
                {
                    StandardPurchasingModule.TestPaysNextPurchase = false;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
            }
        }
    }
}
