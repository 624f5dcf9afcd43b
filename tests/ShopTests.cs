using System.Linq;
using UnityEngine.EventSystems;
using Xunit;

public class ShopTests : SceneTest
{
  [Fact]
  public void SceneStartsAndStoreInitialisesWithCatalogue()
  {
    Start();

    Assert.True(Shop.IsInit());
    Assert.All(Enumerable.Range(0, Avatars.GetTotal()), i => Assert.Equal(Avatars.IsPurchasable(i), Shop.GetProduct(i) != null));
    Assert.Equal(20, EventSystem.current.pixelDragThreshold);
  }
}
