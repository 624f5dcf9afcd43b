/*
 * Wraps Unity Purchasing for the game's shop. Init registers purchasable avatars, avatar packs and
 * shield bundles under local IDs from GetPid, each also mapped to a TizenStore ID. OnInitialized
 * stores the controller and extensions in static fields. IsInit gates every price, product and
 * purchase lookup on those fields, so lookups give 0, empty strings or null until then.
 * BuyProductId raises a wait event and starts a purchase; ProcessPurchase or OnPurchaseFailed
 * later clears that wait for the same product ID. ProcessPurchase(string) turns a product ID back
 * into avatar unlocks or a shield shower, and marks an in-app purchase as owned.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using Crystal;


// Implements IStoreListener and handles product purchase events
public class Shop : MonoBehaviour, IStoreListener
{
  /// <summary>
  /// Shared by every Shop instance and left null until OnInitialized runs; IsInit requires both to
  /// be set.
  /// </summary>
  static IStoreController StoreController;
  static IExtensionProvider StoreExtensions;

  public const string PrefixAvatar = "avatar", PrefixPack = "pack", PrefixShield = "shield";
  public const int PackCount = 8;
  /// <summary>
  /// Avatar indices belonging to each pack, eight apiece to match PackCount; ProcessPurchase
  /// unlocks them and IsAvatarPackUnlocked checks them.
  /// </summary>
  public static readonly int[] IdxAnimals1 = { 4, 5, 8, 15, 25, 27, 28, 29 },
                                IdxAnimals2 = { 68, 69, 70, 71, 72, 73, 74, 75},
                                IdxAnime1 = { 53, 54, 55, 56, 57, 58, 59, 60 },
                                IdxHeroes1 = { 2, 3, 10, 12, 14, 17, 18, 19 },
                                IdxOriental1 = { 76, 77, 78, 79, 80, 82, 83, 84},
                                IdxVillains1 = { 13, 16, 20, 21, 22, 23, 24, 31 },
                                IdxHalloween1 = { 36, 37, 38, 39, 40, 41, 42, 43 },
                                IdxWinter1 = { 45, 46, 47, 48, 49, 50, 51, 52 },
                                IdxYummy1 = { 6, 7, 11, 63, 64, 65, 66, 67 };


  /// <summary>
  /// Indexed directly by avatar index in GetPidTos(int); indices outside the array fall back to
  /// PidTosError.
  /// </summary>
  private static string[] AvatarPidsTos = new string[] { "000000000000", "000000000000", "000000608028", "000000608029", "000000608030", "000000608031",
    "000000608032", "000000608033", "000000608034", "000000608035", "000000608036", "000000608037", "000000608038", "000000608039", "000000608040", "000000608041",
    "000000608042","000000608043", "000000608044", "000000608045", "000000608046", "000000608047", "000000608048", "000000608049", "000000608050", "000000608051",
    "000000608052","000000608053", "000000608054", "000000608055", "000000608056", "000000608057", "000000608058", "000000608059", "000000608060", "000000608061",
    "000000000001","000000000002", "000000000003", "000000000004", "000000000005", "000000000006", "000000000007", "000000000008", "000000000000", "000000000010",
    "000000000011","000000000012", "000000000013", "000000000014", "000000000015", "000000000016", "000000000017", "000000000018", "000000000019", "000000000020",
    "000000000021","000000000022", "000000000023", "000000000024", "000000000025", "000000000000", "000000000027", "000000000028", "000000000029", "000000000030",
    "000000000031","000000000032", "000000000033", "000000000034", "000000000035", "000000000036", "000000000037", "000000000038", "000000000039", "000000000040",
    "000000000041","000000000042", "000000000043", "000000000044", "000000000045", "000000000046", "000000000047", "000000000048", "000000000049", "000000000050" };


  /// <summary>
  /// Returned by both GetPidTos overloads when an item or avatar index has no entry.
  /// </summary>
  private const string PidTosError = "000000000000"; // The product ID was not found


  private float InitTime; // The timestamp when IStoreListener.OnInitialized() was called
  private const float RestoreThreshold = 0.1f; // How long a restore purchase will take - typically instance, but see if there is a delay 


  bool IsRestoringPurchasesIos; // Restore purchase - in progress
  /// <summary>
  /// Loaded from PlayerPrefs in Init and written back only by SetIapOwned.
  /// </summary>
  static bool IsIapOwned; // Whether any in-app purchase was made
  public const string RestoreIosId = "Restore Purchases iOS"; // Event unique key indicating in progress transaction on iOS


  void Start()
  {
    Crystal.XInput.PxlThreshOverride();
    // Init is also retried later from BuyProductId and RestorePurchases if the store is still not
    // ready.
    Init();
  }


  /// <summary>
  /// Gets the discount string for an item on the shop screen eg. "-5%"
  /// </summary>
  /// <returns>The discount.</returns>
  /// <param name="item">Item.</param>
  public static string GetDiscount(ShopItem item)
  {
    // Stays empty for Shield10 and for unhandled items, so no discount label is shown for them.
    string result = string.Empty;

    switch (item)
    {
      case ShopItem.PackAnimal1:
      case ShopItem.PackAnimal2:
      case ShopItem.PackAnime1:
      case ShopItem.PackHalloween1:
      case ShopItem.PackHero1:
      case ShopItem.PackOriental1:
      case ShopItem.PackVillain1:
      case ShopItem.PackWinter1:
      case ShopItem.PackYummy1:
        // Compares the pack price with eight times the price of avatar index 2; in the editor or
        // before the store is ready a fixed label is used. E.g. a pack at 4.99 against 8 × 0.99 =
        // 7.92 gives (1 − 4.99/7.92) × 100 ≈ 36.99, shown as "-37%".
        result = IsInit() && !Application.isEditor ? GetDiscount(GetPrice(item), GetPrice(2) * PackCount) : "-50%"; // Combined price of all avatars
        break;

      case ShopItem.Shield10:
        result = string.Empty;
        break;

      case ShopItem.Shield100:
        // Measured against ten Shield10 bundles, the same shield count this bundle holds.
        result = IsInit() && !Application.isEditor ? GetDiscount(GetPrice(item), GetPrice(ShopItem.Shield10) * 10) : "-50%";
        break;

      case ShopItem.Shield1000:
        // Measured against a hundred Shield10 bundles; e.g. 34.99 against 100 × 0.99 = 99 gives
        // about 64.66, shown as "-65%".
        result = IsInit() && !Application.isEditor ? GetDiscount(GetPrice(item), GetPrice(ShopItem.Shield10) * 100) : "-66%";
        break;

      default:
        LogWrap.LogError("Could not determine discount for unhandled shop item " + item.ToString());
        break;
    }

    return result;
  }


  static string GetDiscount(decimal discounted, decimal normal)
  {
    // A zero reference price, as GetPrice(int) gives for free avatars, or a reference cheaper than
    // the offer yields an empty label instead of dividing by zero or showing a negative discount.
    return (normal == 0) || (normal < discounted) ? GetDiscount(0m) : GetDiscount((1 - discounted / normal) * 100);
  }


  // 50, "-50%"
  static string GetDiscount(decimal rate)
  {
    // Math.Round on a decimal rounds halves to even, so a rate of 12.5 becomes "-12%"; a rate of
    // exactly 0 gives an empty string.
    return rate == 0 ? string.Empty : string.Format("-{0}%", (int)Math.Round(rate));
  }


  // Local PID (as seen in the shop)
  static string GetPid(ShopItem item)
  {
    // The enum name lowercased, e.g. ShopItem.Shield100 becomes "shield100"; ProcessPurchase and
    // IsAvatarPack rely on these names starting with the pack or shield prefix.
    return item.ToString().ToLower();
  }


  // Local PID (as seen in the shop)
  static string GetPid(int avatarIdx)
  {
    // Zero-padded to at least three digits, e.g. 7 gives "avatar007"; ProcessPurchase parses the
    // digits after the prefix back into the index.
    return PrefixAvatar + avatarIdx.ToString("D3");
  }


  // Tizen PID (as used to search the TOS API)
  static string GetPidTos(ShopItem item)
  {
    // Each pack and shield item maps to a fixed store ID; any other item logs an error and gets
    // PidTosError.
    switch (item)
    {
      case ShopItem.PackAnimal1:
        return "000000608025";
      case ShopItem.PackAnimal2:
        return "100000000003";
      case ShopItem.PackAnime1:
        return "100000000004";
      case ShopItem.PackHalloween1:
        return "100000000001";
      case ShopItem.PackHero1:
        return "000000608026";
      case ShopItem.PackOriental1:
        return "100000000005";
      case ShopItem.PackVillain1:
        return "000000608027";
      case ShopItem.PackWinter1:
        return "100000000002";
      case ShopItem.PackYummy1:
        return "100000000006";
      case ShopItem.Shield10:
        return "000000608021";
      case ShopItem.Shield100:
        return "000000608023";
      case ShopItem.Shield1000:
        return "000000608024";

      default:
        LogWrap.LogError("Unhandled product ID on Tizen: " + item.ToString());
        return PidTosError;
    }
  }


  static string GetPidTos(int avatarIdx)
  {
    // Negative or too-large indices skip the table and fall through to the error value.
    if (avatarIdx >= 0 && avatarIdx < AvatarPidsTos.Length)
      return AvatarPidsTos[avatarIdx];

    LogWrap.LogError("Unhandled avatar index on Tizen: " + avatarIdx);
    return PidTosError;
  }


  /// <summary>
  /// Returns the price of the specified product. Will return 0 if uninitialised.
  /// </summary>
  /// <returns>The price.</returns>
  /// <param name="item">Item.</param>
  static decimal GetPrice(ShopItem item)
  {
    return GetPrice(GetPid(item));
  }


  static decimal GetPrice(int avatarIdx)
  {
    // Free avatars report 0 without any store lookup.
    return Avatars.IsPurchasable(avatarIdx) ? GetPrice(GetPid(avatarIdx)) : 0; // Return 0 for free packs and avatars
  }


  static decimal GetPrice(string productId)
  {
    // Returns 0 until OnInitialized has stored the controller.
    return IsInit() ? StoreController.products.WithID(productId).metadata.localizedPrice : 0;
  }


  /// <summary>
  /// Returns the product's price with currency symbol
  /// </summary>
  /// <returns>The price string.</returns>
  /// <param name="item">Item.</param>
  public static string GetPriceString(ShopItem item)
  {
    return GetPriceString(GetPid(item));
  }


  public static string GetPriceString(int avatarIdx)
  {
    // Free avatars get an empty price string, the same result as any product before the store is
    // initialised.
    return Avatars.IsPurchasable(avatarIdx) ? GetPriceString(GetPid(avatarIdx)) : string.Empty; // Return empty string for free packs and avatars
  }


  static string GetPriceString(string productId)
  {
    return IsInit() ? StoreController.products.WithID(productId).metadata.localizedPriceString : string.Empty;
  }


  /// <summary>
  /// Returns the specified product
  /// </summary>
  /// <returns>The product.</returns>
  /// <param name="item">Item.</param>
  public static Product GetProduct(ShopItem item)
  {
    return GetProduct(GetPid(item));
  }


  public static Product GetProduct(int avatarIdx)
  {
    return GetProduct(GetPid(avatarIdx));
  }


  static Product GetProduct(string productId)
  {
    // Callers receive null before initialisation rather than an exception.
    return IsInit() ? StoreController.products.WithID(productId) : null; // Return null
  }


  public static bool IsAvatarPack(ShopItem item)
  {
    // Packs are recognised purely by their lowercased enum name, e.g. "packwinter1" starts with
    // "pack".
    return GetPid(item).StartsWith(PrefixPack);
  }


  public static bool IsAvatarPackUnlocked(ShopItem item)
  {
    bool isUnlocked = false;

    // Non-pack items skip the checks and report false.
    if (GetPid(item).StartsWith(PrefixPack))
    {
      // Delegates to Avatars.IsUnlocksOwned with the same index table that ProcessPurchase unlocks
      // for this pack.
      if (item == ShopItem.PackAnimal1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxAnimals1);
      else if (item == ShopItem.PackAnimal2)
        isUnlocked = Avatars.IsUnlocksOwned(IdxAnimals2);
      else if (item == ShopItem.PackAnime1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxAnime1);
      else if (item == ShopItem.PackHalloween1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxHalloween1);
      else if (item == ShopItem.PackHero1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxHeroes1);
      else if (item == ShopItem.PackOriental1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxOriental1);
      else if (item == ShopItem.PackVillain1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxVillains1);
      else if (item == ShopItem.PackWinter1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxWinter1);
      else if (item == ShopItem.PackYummy1)
        isUnlocked = Avatars.IsUnlocksOwned(IdxYummy1);
      else
        LogWrap.LogError("Unhandled avatar pack cannot be checked for avatar unlocks - " + item.ToString());
    }
  
    return isUnlocked;
  }


  /// <summary>
  /// True: In-app purchases are supported on this platform, false: Not supported.
  /// </summary>
  public static bool IsSupported()
  {
    // Only the Tizen player is excluded, so Init builds no store there.
    return (Application.platform != RuntimePlatform.TizenPlayer);
  }


  /// <summary>
  /// Init the store if not already initialised.
  /// </summary>
  public void Init()
  {
    // Skipped once the controller exists, so repeated calls from Start, BuyProductId or
    // RestorePurchases do not reinitialise the store.
    if (!IsInit() && IsSupported())
    {
      // Avatars and packs are registered as non-consumable so the store keeps their ownership,
      // while shield bundles are consumable and can be bought again.
      ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

      // Avatars
      for (int i = 0; i < Avatars.GetTotal(); i++)
      {
        // Free avatars are not registered, matching GetPrice(int) and GetPriceString(int), which
        // skip them too.
        if (Avatars.IsPurchasable(i))
          builder.AddProduct(GetPid(i), ProductType.NonConsumable, new IDs { { GetPidTos(i), "TizenStore" } });
      }

      // Packs
      builder.AddProduct(GetPid(ShopItem.PackAnimal1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackAnimal1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackAnimal2), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackAnimal2), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackAnime1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackAnime1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackHalloween1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackHalloween1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackHero1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackHero1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackOriental1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackOriental1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackVillain1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackVillain1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackWinter1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackWinter1), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.PackYummy1), ProductType.NonConsumable, new IDs { { GetPidTos(ShopItem.PackYummy1), "TizenStore" } });

      // Shields
      builder.AddProduct(GetPid(ShopItem.Shield10), ProductType.Consumable, new IDs { { GetPidTos(ShopItem.Shield10), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.Shield100), ProductType.Consumable, new IDs { { GetPidTos(ShopItem.Shield100), "TizenStore" } });
      builder.AddProduct(GetPid(ShopItem.Shield1000), ProductType.Consumable, new IDs { { GetPidTos(ShopItem.Shield1000), "TizenStore" } });

      // Unity Purchasing is not used on Xiaomi
      if (!Settings.Xiaomi)
        UnityPurchasing.Initialize(this, builder);

      // On Xiaomi, Initialize is never called, so OnInitialized never runs and IsInit stays false;
      // the owned flag is still read, with a missing key giving 0 and so false.
      IsIapOwned = Convert.ToBoolean(PlayerPrefs.GetInt("ffc32000"));
    }
  }


  public static bool IsInit()
  {
    // Both fields are assigned together in OnInitialized; an initialisation failure leaves them
    // null.
    return StoreController != null && StoreExtensions != null;
  }


  /// <summary>
  /// Buy a product specified by item ShopItem.ProductX.
  /// </summary>
  /// <param name="item">Item.</param>
  public void BuyProduct(ShopItem item)
  {
    BuyProductId(GetPid(item));
  }


  public void BuyProduct(int avatarIdx)
  {
    BuyProductId(GetPid(avatarIdx));
  }


  void BuyProductId(string productId)
  {
    if (IsInit())
    {
      Product product = StoreController.products.WithID(productId);

      // An unknown or unavailable product only logs an error and raises no wait event.
      if (product != null && product.availableToPurchase)
      {
        // Set the state to transacting, disable user input - buy product will return late
        EventManager.FireWait(new WaitEventArgs(true, productId, null, 0f));
        // The purchase completes asynchronously, so the wait raised just above is cleared later by
        // ProcessPurchase or OnPurchaseFailed with the same product ID.
        StoreController.InitiatePurchase(product);

        LogWrap.Log(LogCat.Game, string.Format("Purchasing product {0} asychronously at {1}", product.definition.id, Time.time));
      }
      else
        LogWrap.LogError("Store purchase failed - it was either not found or is not available for purchase - " + productId);
    }
    else
    {
      // The user sees a store error and Init is retried; this purchase is not resumed once the
      // store comes up, so the user must buy again.
      EventManager.FireModalMsg(new ModalMsgEventArgs(true, "Err", "ErrStore", ModalMsgId.None));
      LogWrap.LogError("Store has not been initialised - purchase failed for " + productId);
      Init();
    }
  }


  /// <summary>
  /// Restore purchases - only on iOS and macOS
  /// </summary>
  public void RestorePurchases()
  {
    if (IsInit())
    {
      // On other platforms an initialised store makes this call do nothing.
      if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
      {
        IAppleExtensions apple = StoreExtensions.GetExtension<IAppleExtensions>();
        // Set before the request so that ProcessPurchase calls made during the restore are treated
        // as restored and skip analytics.
        IsRestoringPurchasesIos = true;
        EventManager.FireWait(new WaitEventArgs(true, RestoreIosId, null, 0f));
        LogWrap.Log(LogCat.Game, "Request to restore purchases is starting at " + Time.time);

        apple.RestoreTransactions((bool success) =>
        {
          // Runs when the restore finishes: clears the flag and the wait raised above, then
          // reports success or failure in a modal.
          IsRestoringPurchasesIos = false;
          EventManager.FireWait(new WaitEventArgs(false, RestoreIosId, null, 0f));
          EventManager.FireModalMsg(new ModalMsgEventArgs(true, success ? "Store" : "Err", success ? "RestoreT" : "RestoreF", ModalMsgId.None));
          LogWrap.LogFormat(LogCat.Game, "Restore purchases result was {0} at {1}", success, Time.time);
        });
      }
    }
    else
    {
      // Error
      EventManager.FireModalMsg(new ModalMsgEventArgs(true, "Err", "ErrStore", ModalMsgId.None));
      Init();
    }
  }


  public static bool GetIapOwned()
  {
    return IsIapOwned;
  }


  public static void SetIapOwned()
  {
    // Writes PlayerPrefs only on the first change from false to true; later calls do nothing.
    if (!IsIapOwned)
    {
      IsIapOwned = true;
      PlayerPrefs.SetInt("ffc32000", Convert.ToInt32(IsIapOwned));
    }
  }


  //  IStoreListener
  public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
  {
    StoreController = controller;
    StoreExtensions = extensions;
    // Marks the start of the window in which IsRestoredPurchase treats incoming purchases as
    // restored.
    InitTime = Time.time;
    LogWrap.Log(LogCat.Game, "Store initialised at " + InitTime);
  }


  // Initialization failed
  public void OnInitializeFailed(InitializationFailureReason error)
  {
    // The controller fields stay null, so IsInit stays false and the next BuyProductId or
    // RestorePurchases call retries Init.
    LogWrap.LogError("Store initialisation failed: " + error);
  }


  /// <summary>
  /// Attempt to unlock a purchased product
  /// </summary>
  /// <returns>The purchase processing result.</returns>
  /// <param name="args">Arguments.</param>
  public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
  {
    string productId = args.purchasedProduct.definition.id;

    LogWrap.LogFormat(LogCat.Game, "Purchase is processing for product ID {0}, hasReceipt {1}, transactionID {2}", productId, args.purchasedProduct.hasReceipt, args.purchasedProduct.transactionID);
    // Content is granted first, then the wait from BuyProductId is cleared and the purchase
    // announced.
    ProcessPurchase(productId);
    EventManager.FireWait(new WaitEventArgs(false, productId, null, 0f));
    EventManager.FirePurchased(new PurchasedEventArgs(productId));

    // Purchases arriving during an iOS restore or within RestoreThreshold of initialisation skip
    // analytics; e.g. InitTime 3.00 and a purchase at 3.05 differ by 0.05, under 0.1, so it counts
    // as restored.
    if (! IsRestoredPurchase())
      AnalyticsManager.Purchase(productId);
    else
      LogWrap.LogFormat(LogCat.Game, "Product {0} purchased at {1}, init time {2}, diff {3}, IsRPiOS {4} - this is a restored purchase, analytics were not recorded", productId, Time.time, InitTime, Time.time - InitTime, IsRestoringPurchasesIos);

    // Complete tells Unity Purchasing the purchase is finished, so it is not delivered again.
    return PurchaseProcessingResult.Complete;
  }


  // Perform IAP adjustments to the current state of the game if a purchase was made
  void ProcessPurchase(string productId)
  {
    // Dispatch is by ID prefix; the avatar, pack and shield prefixes do not overlap.
    if (productId.StartsWith(PrefixAvatar))
    {
      // E.g. "avatar012" gives the substring "012" and index 12.
      int idx = Convert.ToInt32(productId.Substring(PrefixAvatar.Length));
      Avatars.SetUnlocks(idx);

      // If current selection, update everything that could reference the avatar's components
      if (idx == Avatars.Idx)
        Avatars.FireNewSelection();
    }
    else if (productId.StartsWith(PrefixPack))
    {
      // Ordinal comparison against the same lowercased IDs GetPid produced when the products were
      // registered.
      if (string.Equals(productId, GetPid(ShopItem.PackAnimal1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxAnimals1);
      else if (string.Equals(productId, GetPid(ShopItem.PackAnimal2), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxAnimals2);
      else if (string.Equals(productId, GetPid(ShopItem.PackAnime1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxAnime1);
      else if (string.Equals(productId, GetPid(ShopItem.PackHalloween1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxHalloween1);
      else if (string.Equals(productId, GetPid(ShopItem.PackHero1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxHeroes1);
      else if (string.Equals(productId, GetPid(ShopItem.PackOriental1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxOriental1);
      else if (string.Equals(productId, GetPid(ShopItem.PackVillain1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxVillains1);
      else if (string.Equals(productId, GetPid(ShopItem.PackWinter1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxWinter1);
      else if (string.Equals(productId, GetPid(ShopItem.PackYummy1), StringComparison.Ordinal))
        Avatars.SetUnlocks(IdxYummy1);
      else
        LogWrap.LogError("Purchased an unhandled avatar pack " + productId);
    }
    else if (productId.StartsWith(PrefixShield))
    {
      // Each bundle fires a shield shower with its count and a bonus: 10 with 0, 100 with 5, 1000
      // with 25.
      if (string.Equals(productId, GetPid(ShopItem.Shield10), StringComparison.Ordinal))
        EventManager.FireShieldShower(new ShieldShowerEventArgs(10, 0, false)); // (count: 10, bonus: 0)
      else if (string.Equals(productId, GetPid(ShopItem.Shield100), StringComparison.Ordinal))
        EventManager.FireShieldShower(new ShieldShowerEventArgs(100, 5, false));
      else if (string.Equals(productId, GetPid(ShopItem.Shield1000), StringComparison.Ordinal))
        EventManager.FireShieldShower(new ShieldShowerEventArgs(1000, 25, false));
      else
        LogWrap.LogError("Purchased an unhandled shield pack " + productId);
    }
    else
      LogWrap.LogError("Purchase failed - unrecognised product " + productId);

    // Reached whichever branch ran above, so the owned flag is set for any processed ID.
    SetIapOwned();
  }


  // False: Synchronous response, true: Processed when purchase is restored
  bool IsRestoredPurchase()
  {
    // Purchases processed right after initialisation are treated as restored
    return IsRestoringPurchasesIos || Time.time - InitTime < RestoreThreshold;
  }


  public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
  {
    string productId = product.definition.id;

    // Clears the wait raised by BuyProductId before any message is shown.
    EventManager.FireWait(new WaitEventArgs(false, productId, null, 0f));

    if (failureReason == PurchaseFailureReason.Unknown)
    {
      EventManager.FireModalMsg(new ModalMsgEventArgs(true, "Err", "ErrStore", ModalMsgId.None));
    }
    else if (failureReason == PurchaseFailureReason.PurchasingUnavailable)
    {
      EventManager.FireModalMsg(new ModalMsgEventArgs(true, "Err", "ErrPurchUn", ModalMsgId.None));
    }
    else if (failureReason == PurchaseFailureReason.DuplicateTransaction)
    {
      LogWrap.LogFormat(LogCat.Game, "Duplicate transaction for product {0}. Restoring purchase now.", productId);
      // A duplicate transaction is granted locally through ProcessPurchase(string), without
      // analytics or a Purchased event.
      ProcessPurchase(productId);
    }

    // Logged for every reason, including those that show no modal above, using the store-specific
    // ID rather than the local one.
    LogWrap.LogErrorFormat("Purchase failed for product {0}. Reason: {1}.", product.definition.storeSpecificId, failureReason);
  }
}
