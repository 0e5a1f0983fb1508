// Stands in for the OpenIAB billing plugin's store records: the inventory (which holds nothing), sku details and purchases.
using System.Collections.Generic;
using System.Text.Json;

namespace OnePF {
  public class Inventory {
    public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(); }
    public List<Purchase> GetAllPurchases() { return new List<Purchase>(); }
    public override string ToString() { return "Inventory[no skus, no purchases]"; }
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
