// Stands in for the OpenIAB billing plugin: a store where billing is supported, nothing is owned and every purchase answers unpaid.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace OnePF {
  public static class OpenIAB {
    const int OK = 0, ERROR = 6, USER_CANCELLED = -1005;
    static bool debugLog;
    static string debugTag;
    static int nextPurchase = USER_CANCELLED, nextQuery = OK;

    public static void enableDebugLogging(bool enabled, string tag) {
      debugLog = enabled;
      debugTag = tag;
    }

    public static void init(Options options) {
      log($"init with stores [{string.Join(", ", options.availableStoreNames ?? new string[0])}]: billing supported");
      OpenIABEventManager.billingSupported();
    }

    public static void queryInventory(string[] skus) {
      var response = nextQuery;
      nextQuery = OK;
      queried.Add(skus);
      log($"queryInventory [{string.Join(", ", skus)}]: {response}");
      if (response == OK) OpenIABEventManager.queryInventorySucceeded(new Inventory(
        skus.Where(listing.ContainsKey).Select(sku => new SkuDetails {Sku = sku, Price = listing[sku]}).ToList()));
      else OpenIABEventManager.queryInventoryFailed($"Error refreshing inventory (querying owned items). {describe(response)}");
    }

    public static void purchaseProduct(string sku, string developerPayload = "") {
      var response = nextPurchase;
      nextPurchase = USER_CANCELLED;
      log($"purchaseProduct {sku}: {response}");
      if (response == OK) OpenIABEventManager.purchaseSucceeded(Purchase.CreateFromSku(sku));
      else OpenIABEventManager.purchaseFailed(response, $"Purchase of {sku} failed. {describe(response)}");
    }

    public static void consumeProduct(Purchase purchase) {
      log($"consumeProduct {purchase.Sku}");
      OpenIABEventManager.consumePurchaseSucceeded(purchase);
    }

    // Restores nothing: the store holds no purchase, so no transactionRestored event follows.
    public static void restoreTransactions() { log("restoreTransactions: nothing to restore"); }

    // The store's listing: the skus and prices of publish info in the shape of the Google Play JSON that the game's build tools write.
    static readonly Dictionary<string, string> listing = new Dictionary<string, string>();
    public static void publish(string publishInfoJson) {
      listing.Clear();
      foreach (var iap in JsonDocument.Parse(publishInfoJson).RootElement.GetProperty("iaps").EnumerateArray()) {
        var price = iap.GetProperty("price");
        var cents = price.GetProperty("cents").GetInt32();
        listing[iap.GetProperty("sku").GetString()] = $"{cents / 100}.{cents % 100:00} {price.GetProperty("currency").GetString()}";
      }
    }

    // Test-only (nothing in src or example calls these): the store's answer to the next purchase or query,
    // and the skus of each query that it answered.
    public static readonly List<string[]> queried = new List<string[]>();
    public static void nextPurchaseSucceeds() { nextPurchase = OK; }
    public static void nextPurchaseFails(int response) { nextPurchase = response; }
    public static void nextQueryFails(int response) { nextQuery = response; }

    static string describe(int response) {
      var text = response == ERROR ? "Error" : response == USER_CANCELLED ? "User cancelled" :
        response == 7 ? "Item Already Owned" : response == -1002 ? "Bad response received" : "Unknown";
      return $"(response: {response}:{text})";
    }

    static void log(string message) { if (debugLog) Debug.Log($"{debugTag} OpenIAB {message}"); }
  }

  public static class OpenIAB_Android {
    public const string STORE_GOOGLE = "google";
  }

  public enum OptionsVerifyMode { VERIFY_EVERYTHING }
  public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

  public class Options {
    public string[] prefferedStoreNames, availableStoreNames;
    public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
    public OptionsVerifyMode verifyMode;
    public SearchStrategy storeSearchStrategy;
  }
}
