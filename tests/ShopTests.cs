/*
 * Scene-level tests of the in-game shop. Each test calls Start, sometimes with a runtime platform,
 * then drives purchases, failures and restores through Program.Shop or
 * StoreStandIn.CompletePurchase. It then checks the outcome through Shop queries, the recorded
 * Events, Analytics.Events, avatar ownership and the Log. Some tests advance the scene with
 * Player.Frame or Player.Run before asserting.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests : SceneTest
{
  [Fact]
  public void SceneStartsAndStoreInitialisesWithCatalogue()
  {
    Start();

    Assert.True(Shop.IsInit());
    // A product exists for an avatar index exactly when Avatars.IsPurchasable says so; index 0 has
    // none, which is why its price string is empty.
    Assert.All(Enumerable.Range(0, Avatars.GetTotal()), i => Assert.Equal(Avatars.IsPurchasable(i), Shop.GetProduct(i) != null));
    Assert.All(System.Enum.GetValues<ShopItem>(), item => Assert.NotNull(Shop.GetProduct(item)));
    // Start also sets the event system's drag threshold to 20 pixels.
    Assert.Equal(20, EventSystem.current.pixelDragThreshold);
  }


  [Fact]
  public void StoreStaysDownOnTizenAndInTheXiaomiBuild()
  {
    Start(RuntimePlatform.TizenPlayer);
    Assert.False(Shop.IsInit());

    // With this flag set, a second Start leaves the store uninitialised on the default platform
    // too.
    Settings.Xiaomi = true;
    Start();
    Assert.False(Shop.IsInit());
  }


  [Fact]
  public void PricesAndDiscountsComeFromTheStore()
  {
    Start();

    Assert.Equal("$0.99", Shop.GetPriceString(2));
    Assert.Equal("", Shop.GetPriceString(0));
    Assert.Equal("$2.99", Shop.GetPriceString(ShopItem.PackOriental1));
    // With the store up, the discount follows store data; Shield10 shows no discount at all.
    Assert.Equal("-62%", Shop.GetDiscount(ShopItem.PackOriental1));
    Assert.Equal("", Shop.GetDiscount(ShopItem.Shield10));
    Assert.Equal("-70%", Shop.GetDiscount(ShopItem.Shield1000));
  }


  [Fact]
  public void FixedDiscountsWhileTheStoreIsDown()
  {
    Start(RuntimePlatform.TizenPlayer);

    // With the store down, fixed percentages are used instead: Shield1000 shows -66% here against
    // -70% from the store, and prices are empty.
    Assert.Equal("-50%", Shop.GetDiscount(ShopItem.PackHero1));
    Assert.Equal("-66%", Shop.GetDiscount(ShopItem.Shield1000));
    Assert.Equal("", Shop.GetPriceString(ShopItem.Shield10));
  }


  [Fact]
  public void UnpaidPurchaseEndsTheWaitAndUnlocksNothing()
  {
    Start();
    Program.Shop.BuyProduct(2);
    Player.Frame();

    // The wait is switched on by BuyProduct and off again after a frame without a completion.
    Assert.Equal(new[] { true, false }, Events.OfType<WaitEventArgs>().Select(e => e.On));
    Assert.False(Avatars.IsUnlocksOwned(new[] { 2 }));
    Assert.Empty(Events.OfType<PurchasedEventArgs>());
  }


  [Fact]
  public void CompletedAvatarPurchaseUnlocksItAndIsRecorded()
  {
    Start();
    Avatars.Idx = 2;
    // Running one step before completing makes this a recorded purchase, unlike the pack test
    // where completion right after Start unlocks without analytics.
    Player.Run(1);
    StoreStandIn.CompletePurchase("avatar002");

    Assert.True(Avatars.IsUnlocksOwned(new[] { 2 }));
    Assert.Contains("NewSelection", Events);
    Assert.Equal("avatar002", Assert.Single(Events.OfType<PurchasedEventArgs>()).ProductId);
    Assert.Equal("Purchase ProductId=avatar002", Assert.Single(Analytics.Events));
    // A second Start reads ownership back, so GetIapOwned reports the earlier purchase.
    Start();
    Assert.True(Shop.GetIapOwned());
  }


  [Fact]
  public void PackPurchaseRightAfterStoreIsUpUnlocksItsAvatarsAsRestored()
  {
    Start();
    StoreStandIn.CompletePurchase("packoriental1");

    Assert.True(Shop.IsAvatarPackUnlocked(ShopItem.PackOriental1));
    Assert.False(Shop.IsAvatarPackUnlocked(ShopItem.PackHero1));
    Assert.Empty(Analytics.Events);
  }


  [Theory]
  [InlineData(ShopItem.Shield10, 10, 0)]
  [InlineData(ShopItem.Shield100, 100, 5)]
  [InlineData(ShopItem.Shield1000, 1000, 25)]
  public void ShieldPackShowersItsShields(ShopItem item, int count, int bonus)
  {
    Start();
    // Product IDs are the lower-cased enum names, so Shield100 completes as "shield100" and gives
    // count 100 with bonus 5.
    StoreStandIn.CompletePurchase(item.ToString().ToLower());

    ShieldShowerEventArgs e = Assert.Single(Events.OfType<ShieldShowerEventArgs>());
    Assert.Equal((count, bonus), (e.Count, e.Bonus));
  }


  [Fact]
  public void BuyingWhileStoreIsDownShowsErrStoreAndInitsAgain()
  {
    Start(RuntimePlatform.TizenPlayer);
    // Switching platform after a Tizen Start lets BuyProduct show ErrStore and start the store
    // again.
    Application.platform = RuntimePlatform.Android;
    Program.Shop.BuyProduct(ShopItem.Shield10);

    Assert.Equal("ErrStore", Assert.Single(Events.OfType<ModalMsgEventArgs>()).MsgKey);
    Assert.True(Shop.IsInit());
  }


  [Fact]
  public void FreeAvatarIsNotFoundAndNotBought()
  {
    Start();
    Program.Shop.BuyProduct(0);

    // A product that is not found raises no wait and no message, only a log line.
    Assert.Empty(Events);
    Assert.Contains("not found", Log.ToString());
  }


  [Theory]
  [InlineData(PurchaseFailureReason.Unknown, "ErrStore")]
  [InlineData(PurchaseFailureReason.PurchasingUnavailable, "ErrPurchUn")]
  public void StoreFailureEndsTheWaitWithItsMessage(PurchaseFailureReason reason, string msgKey)
  {
    Start();
    // Unknown maps to ErrStore and PurchasingUnavailable to ErrPurchUn; either way the wait is
    // closed.
    Program.Shop.OnPurchaseFailed(Shop.GetProduct(ShopItem.Shield10), reason);

    Assert.False(Assert.Single(Events.OfType<WaitEventArgs>()).On);
    Assert.Equal(msgKey, Assert.Single(Events.OfType<ModalMsgEventArgs>()).MsgKey);
  }


  [Fact]
  public void DuplicateTransactionUnlocksAgain()
  {
    Start();
    StoreStandIn.CompletePurchase("avatar005");
    PlayerPrefs.DeleteAll(); // A new install: the store still holds the purchase
    // Prefs were cleared, yet buying again unlocks avatar 5 once the frame runs.
    Program.Shop.BuyProduct(5);
    Player.Frame();

    Assert.True(Avatars.IsUnlocksOwned(new[] { 5 }));
  }


  [Fact]
  public void RestoreOnIPhoneUnlocksWithoutAnalytics()
  {
    Start(RuntimePlatform.IPhonePlayer);
    Player.Run(1);
    StoreStandIn.CompletePurchase("avatar002");
    PlayerPrefs.DeleteAll();
    Analytics.Events.Clear();
    Events.Clear();
    // Restore raises a wait with Shop.RestoreIosId on then off and a RestoreT message, and unlocks
    // without analytics.
    Program.Shop.RestorePurchases();
    Player.Frame();

    Assert.True(Avatars.IsUnlocksOwned(new[] { 2 }));
    Assert.Empty(Analytics.Events);
    Assert.Equal(new[] { true, false }, Events.OfType<WaitEventArgs>().Where(e => e.Id == Shop.RestoreIosId).Select(e => e.On));
    Assert.Equal("RestoreT", Assert.Single(Events.OfType<ModalMsgEventArgs>()).MsgKey);
  }


  [Fact]
  public void RestoreDoesNothingOnOtherPlayers()
  {
    Start(RuntimePlatform.Android);
    // On Android, restoring raises no events at all.
    Program.Shop.RestorePurchases();
    Player.Frame();

    Assert.Empty(Events);
  }
}
