// Stand-in for Unity's purchasing service, the billing store: it holds the products that the game
// configures, priced from prices.txt, and answers unpaid. Every purchase fails with PaymentDeclined
// (DuplicateTransaction for a non-consumable that was bought before); only a test's own call,
// StoreStandIn.CompletePurchase, lets a purchase complete.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine.Purchasing
{
  public enum ProductType { Consumable, NonConsumable }
  /// <summary>
  /// Unity's enum also has Pending, but this stub offers only Complete.
  /// </summary>
  public enum PurchaseProcessingResult { Complete }
  public enum InitializationFailureReason { PurchasingUnavailable } // This store never fails to initialise
  public enum PurchaseFailureReason { Unknown, PurchasingUnavailable, PaymentDeclined, DuplicateTransaction }

  public interface IStoreListener
  {
    void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    void OnInitializeFailed(InitializationFailureReason error);
    PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
    void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
  }

  public interface IStoreController
  {
    ProductCollection products { get; }
    void InitiatePurchase(Product product);
  }

  public interface IStoreExtension { }

  public interface IExtensionProvider
  {
    T GetExtension<T>() where T : IStoreExtension;
  }

  public interface IAppleExtensions : IStoreExtension
  {
    void RestoreTransactions(Action<bool> callback);
  }

  public interface IPurchasingModule { }

  public class StandardPurchasingModule : IPurchasingModule
  {
    public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
  }

  // Store-specific IDs: product ID on that store -> store name
  public class IDs : Dictionary<string, string> { }

  public class ProductDefinition
  {
    public string id, storeSpecificId;
    public ProductType type;
  }

  public class ProductMetadata
  {
    public decimal localizedPrice;
    public string localizedPriceString;
  }

  public class Product
  {
    public ProductDefinition definition;
    public ProductMetadata metadata;
    public bool availableToPurchase = true, hasReceipt;
    public string transactionID;
  }

  public class ProductCollection
  {
    internal readonly List<Product> all = new List<Product>();
    public Product WithID(string id) => all.Find(p => p.definition.id == id);
  }

  public class PurchaseEventArgs
  {
    public Product purchasedProduct { get; }
    internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
  }

  public class ConfigurationBuilder
  {
    internal readonly List<Product> products = new List<Product>();

    public static ConfigurationBuilder Instance(IPurchasingModule module) => new ConfigurationBuilder();

    /// <summary>
    /// The stub ignores storeIDs and always uses the product ID as the store-specific ID, where
    /// Unity takes the ID given for the active store. Prices come from prices.txt, not from a
    /// store.
    /// </summary>
    public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
    {
      decimal price = StoreStandIn.Price(id);
      products.Add(new Product
      {
        definition = new ProductDefinition { id = id, storeSpecificId = id, type = type },
        metadata = new ProductMetadata { localizedPrice = price, localizedPriceString = price.ToString("C", CultureInfo.GetCultureInfo("en-US")) }
      });
      return this;
    }
  }

  public static class UnityPurchasing
  {
    /// <summary>
    /// The stub calls OnInitialized at once, inside this call, whereas Unity answers the listener
    /// asynchronously.
    /// </summary>
    public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
    {
      var store = new StoreStandIn.Controller(listener, builder.products);
      StoreStandIn.Current = store;
      Debug.Log("Store: initialised with " + builder.products.Count + " products");
      listener.OnInitialized(store, store);
    }
  }

  public static class StoreStandIn
  {
    internal static Controller Current;
    static Dictionary<string, decimal> prices;

    // prices.txt: a product ID or the prefix of one, and its price; an exact ID wins over a prefix
    internal static decimal Price(string id)
    {
      if (prices == null)
        using (var reader = new StreamReader(typeof(StoreStandIn).Assembly.GetManifestResourceStream("prices.txt")))
          prices = reader.ReadToEnd().Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0 && l[0] != '#')
            .Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .ToDictionary(p => p[0], p => decimal.Parse(p[1], CultureInfo.InvariantCulture));
      return prices.TryGetValue(id, out decimal price) ? price
        : prices.Where(p => id.StartsWith(p.Key)).OrderByDescending(p => p.Key.Length).Select(p => p.Value).FirstOrDefault();
    }

    // The user pays: the purchase completes, and the listener processes it. For tests only.
    public static void CompletePurchase(string productId)
    {
      Product product = Current.products.WithID(productId);
      product.hasReceipt = true;
      product.transactionID = "T" + (++Current.transactions);
      Current.completed.Add(product);
      Debug.Log("Store: purchase of " + productId + " completed");
      Current.listener.ProcessPurchase(new PurchaseEventArgs(product));
    }

    internal class Controller : IStoreController, IExtensionProvider, IAppleExtensions
    {
      internal readonly IStoreListener listener;
      internal readonly HashSet<Product> completed = new HashSet<Product>();
      internal int transactions;
      public ProductCollection products { get; } = new ProductCollection();

      internal Controller(IStoreListener listener, List<Product> products)
      {
        this.listener = listener;
        this.products.all.AddRange(products);
      }

      public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

      // Answered on the next frame: unpaid, or a duplicate of a non-consumable bought before
      public void InitiatePurchase(Product product)
      {
        bool owned = product.definition.type == ProductType.NonConsumable && completed.Contains(product);
        Debug.Log("Store: payment for " + product.definition.id + (owned ? " already made" : " declined"));
        Player.Later(() => listener.OnPurchaseFailed(product, owned ? PurchaseFailureReason.DuplicateTransaction : PurchaseFailureReason.PaymentDeclined));
      }

      // Processes again, on the next frame, each non-consumable completed before
      public void RestoreTransactions(Action<bool> callback)
      {
        Player.Later(() =>
        {
          foreach (Product product in completed.Where(p => p.definition.type == ProductType.NonConsumable))
            listener.ProcessPurchase(new PurchaseEventArgs(product));
          callback(true);
        });
      }
    }
  }
}
