using System;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>An in-app product: its store sku, its price and its store listing.</summary>
  [Serializable]
  public class IAP {
    public string androidSku;
    public int priceEuroCents;
    public IAPListing defaultLanguageListing;
  }

  [Serializable]
  public class IAPListing {
    public string title, description;
  }
}
