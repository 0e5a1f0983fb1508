/*
 * Connects OpenIAB to the per-sku purchase records held by RealTLPIAB. The constructor hooks the
 * global purchase and restore events, queries inventory for the given skus, and builds a queue
 * through which purchaseProduct turns each request into a Future. The inventory query is retried
 * on one specific error response. Every outcome lands on the record for the sku: inventory
 * supplies details and existing purchases, and successful, restored or code-7-failed purchases are
 * applied to it.
 */
using System;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Retry;
using JetBrains.Annotations;
using OnePF;
using System.Linq;
using Purchase = OnePF.Purchase;

namespace com.beltelor.LORVARELGame {
  class RealSupportedTLPIAB : ITLPSupportedIAB, IPrefStoredPurchaseProvider {
    const string TAG = "TLPIAB";
    
    readonly ASyncOneAtATimeQueue<string, Option<LORVARELPurchase>> purchaseProductQueue;
    readonly RealTLPIAB publicIab;

    public RealSupportedTLPIAB(
      [NotNull] RealTLPIAB publicIab, 
      [NotNull] IGAClient analytics,
      [NotNull] ImmutableArray<string> skus
    ) {
      this.publicIab = publicIab;

      // These handlers are never detached here, and they also fire for purchases made through
      // purchaseProductQueue. The record is therefore updated alongside the queue's own listener
      // completing its promise.
      OpenIABEventManager.purchaseSucceededEvent += registerPurchase;
      OpenIABEventManager.transactionRestoredEvent += registerPurchaseRestored;

      querySKUs(registerInventory, analytics, skus);
      purchaseProductQueue = createPurchaseProductQueue(analytics);
    }

    const int RESPONSE_ERROR = 6;
    static void querySKUs(
      Act<Inventory> registerInventory,
      IGAClient analytics,
      ImmutableArray<string> skus
    ) {
      Action unsubscribe = null;

      const int retryCount = 5;
      // Retry is given the inventory query as its start action. Its callback for when retries run
      // out detaches the listeners, reports the message to analytics trimmed to 500 characters and
      // logs it.
      var retry = new Retry<string>(
        retryCount, 
        2, 
        // start
        () => OpenIAB.queryInventory(skus.ToArray()),
        // failure after retries
        msg => {
          unsubscribe();
          analytics.Event(new GAEvent(
            TAG, "querySKUs error", msg.trimTo(500)
          ));
          Log.info(msg);
        }
      );
      
      var onSuccess = new Action<Inventory>(inventory => {
        unsubscribe();
        if (Log.isVerbose) {
          Log.verbose($"[{TAG}] querySKUs: {skus.asString(limitStrings: false)}");
          Log.verbose($"[{TAG}] inventory: {inventory}");
        }
        registerInventory(inventory);
      });
      // Only a failure whose text contains "(response: 6:Error)" is retried, and the listeners
      // stay attached so the next query result reaches the same handlers. Any other error is
      // logged and detaches them at once. msg is a thunk, so the string is built only when used.
      var onFailure = new Action<string>(error => {
        Fn<string> msg = () => $"Querying for skus {skus.asString(limitStrings: false)} failed with {error}";
        // Retry if we fail with HTTP error - happens sometimes when app is being paused and again opened soon
        if (error.Contains($"(response: {RESPONSE_ERROR}:Error)")) {
          retry.failure(msg);
        } else {
          Log.error(msg());
          unsubscribe();
        }
      });
      // Assigned after both handlers exist and before they are subscribed, so any handler that
      // calls unsubscribe finds it set.
      unsubscribe = () => {
        OpenIABEventManager.queryInventorySucceededEvent -= onSuccess;
        OpenIABEventManager.queryInventoryFailedEvent -= onFailure;
      };

      OpenIABEventManager.queryInventorySucceededEvent += onSuccess;
      OpenIABEventManager.queryInventoryFailedEvent += onFailure;
      retry.start();
    }

    /// <summary>
    /// Available sku details are stored first. Every owned purchase then goes through
    /// registerPurchase, the same path as live purchase events.
    /// </summary>
    void registerInventory(Inventory inventory) {
      foreach (var details in inventory.GetAllAvailableSkus())
        _getPurchase(details.Sku).setDetails(details.toLorvarel());
      foreach (var purchase in inventory.GetAllPurchases()) registerPurchase(purchase);
    }

    ASyncOneAtATimeQueue<string, Option<LORVARELPurchase>> createPurchaseProductQueue(IGAClient analytics) =>
      new ASyncOneAtATimeQueue<string, Option<LORVARELPurchase>>((sku, promise) => {
        Action unsubscribe = null;
        // Do the purchase
        var onSuccess = new Action<Purchase>(purchase => {
          unsubscribe();
          analytics.Event(new GAEvent(
            TAG, "purchaseProductQueue success", sku.trimTo(500)
          ));
          promise.complete(F.some(purchase.toLorvarel()));
        });
        // Listen for error
        var onFailure = new Action<int, string>((errorNo, error) => {
          unsubscribe();
          var exc = new Exception($"Purchasing {sku} failed with {error} ({errorNo})");
          analytics.Event(new GAEvent(
            TAG, "purchaseProductQueue error", exc.Message.trimTo(500)
          ));
          // Codes -1005, -1002 and 6 resolve the Future to None without an error log. Code 7
          // counts as a purchase. Anything else is logged as an error and also resolves to None.
          // Analytics has already received every failure before this branch.
          if (errorNo == -1005 ||
              errorNo == -1002 ||
              errorNo == 6
          ) promise.complete(F.none<LORVARELPurchase>());
          // This is an inconsistent behaviour
          else if (errorNo == 7) {
            Log.info(exc);
            // We treat this as successful purchase.
            registerPurchase(Purchase.CreateFromSku(sku));
            // A Purchase built from the sku alone is registered, and a second one is converted for
            // the promise. The caller gets Some even though no success event arrived.
            promise.complete(F.some(Purchase.CreateFromSku(sku).toLorvarel()));
          }
          // Log other errors.
          else {
            Log.error(exc);
            promise.complete(F.none<LORVARELPurchase>());
          }
        });

        // execution side effect
        unsubscribe = () => {
          OpenIABEventManager.purchaseSucceededEvent -= onSuccess;
          OpenIABEventManager.purchaseFailedEvent -= onFailure;
        };

        OpenIABEventManager.purchaseSucceededEvent += onSuccess;
        OpenIABEventManager.purchaseFailedEvent += onFailure;

        OpenIAB.purchaseProduct(sku, "");
      });

    public Future<Option<LORVARELPurchase>> purchaseProduct(string sku) =>
      purchaseProductQueue.query(sku);

    /// <summary>
    /// Records are owned by publicIab and this class only looks them up; getPurchase exposes the
    /// same record through the interface type.
    /// </summary>
    [NotNull] RealPrefStoredPurchase _getPurchase(string sku) => publicIab._getPurchase(sku);

    public IPrefStoredPurchase getPurchase(string sku) => _getPurchase(sku);

    /// <summary>
    /// Only a PurchaseState of 0 passes true; any other state calls applyPurchased with false.
    /// Restored transactions carry only a sku and always pass true.
    /// </summary>
    void registerPurchase(Purchase purchase) => 
      _getPurchase(purchase.Sku).applyPurchased(purchase.PurchaseState == 0);
    void registerPurchaseRestored(string sku) => _getPurchase(sku).applyPurchased(true);

    public void restorePurchases() => OpenIAB.restoreTransactions();
  }
}
