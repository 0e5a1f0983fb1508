using System;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  /// <summary>An in-app product: its store sku per platform, its price and its store listing.</summary>
  [Serializable]
  public class IAP {
    public string androidSku, iosSku;
    public bool consumable;
    public int priceEuroCents;
    public IAPListing defaultLanguageListing;

    /// <summary>iOS sells the iOS sku; Android and the editor sell the Android one.</summary>
    public string skuForPlatform(RuntimePlatform platform) =>
      platform == RuntimePlatform.IPhonePlayer ? iosSku : androidSku;

    public PurchaseOrder toPurchaseOrder => new PurchaseOrder(skuForPlatform(Application.platform), consumable);
  }

  /// <summary>A coin pack: the coins it gives, plus the free extra coins.</summary>
  [Serializable]
  public class IAPWithAmountAndExtraAmount : IAP {
    public uint amount, extraAmount;
  }

  /// <summary>The products that every edition sells.</summary>
  [Serializable]
  public class GameIAPs {
    public IAP noAds, fullGame;
  }

  /// <summary>What to buy: the sku, and whether it is consumed after the purchase.</summary>
  public struct PurchaseOrder {
    public readonly string sku;
    public readonly bool consumable;

    public PurchaseOrder(string sku, bool consumable) {
      this.sku = sku;
      this.consumable = consumable;
    }
  }

  [Serializable]
  public class IAPListing {
    public string title, description;
  }
}
