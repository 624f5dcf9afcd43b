/*
 * Sends one Analytics custom event, named Purchase, that carries the product ID.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;

public static class AnalyticsManager
{
  public static void Purchase(string productId)
  {
    Analytics.CustomEvent("Purchase", new Dictionary<string, object> { { "ProductId", productId } });
  }
}
