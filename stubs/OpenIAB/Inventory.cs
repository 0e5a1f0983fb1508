// Stands in for the OpenIAB billing plugin's store records: the inventory (the listed skus' details, no purchase), sku details and purchases.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF {
  public class Inventory {
    readonly List<SkuDetails> skus;
    internal Inventory(List<SkuDetails> skus) { this.skus = skus; }
    public List<SkuDetails> GetAllAvailableSkus() { return skus; }
    public List<Purchase> GetAllPurchases() { return new List<Purchase>(); }
    public override string ToString() { return $"Inventory[{skus.Count} skus, no purchases]"; }
  }

  public class SkuDetails {
    public string Sku, Price;
  }

  public class Purchase {
    public string Sku { get; private set; }
    // 0 purchased, 1 cancelled, 2 refunded.
    public int PurchaseState { get; private set; }

    Purchase() { }

    public Purchase(string json) {
      var root = JsonDocument.Parse(json).RootElement;
      Sku = root.GetProperty("sku").GetString();
      PurchaseState = root.GetProperty("purchaseState").GetInt32();
    }

    public static Purchase CreateFromSku(string sku) { return new Purchase { Sku = sku }; }

    public string Serialize() {
      return JsonSerializer.Serialize(new Dictionary<string, object> { ["sku"] = Sku, ["purchaseState"] = PurchaseState });
    }
  }
}
