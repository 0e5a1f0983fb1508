/*
 * Tests the in-app billing layer through the engine harness, with OpenIAB's scripted answers
 * (nextQueryFails, nextPurchaseSucceeds, nextPurchaseFails) deciding what the store replies. Each
 * test instance points PlayerPrefs at its own temporary file, and start resets the engine and
 * creates the billing layer for the two SKUs. The await helper pumps Engine.runUntil until a
 * future completes. The tests cover retrying the inventory query, one purchase at a time, which
 * store errors count as bought, and purchases kept across a restart.
 */
using System;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using com.beltelor.GoogleAnalytics.Implementations;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Concurrent;
using OnePF;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class BillingTests : IDisposable {
  static readonly ImmutableArray<string> skus = ImmutableArray.Create("world2", "coins100");
  /// <summary>
  /// The shared path is kept so that Dispose can put it back for the other tests in the "Engine"
  /// collection.
  /// </summary>
  readonly string oldPrefs = PlayerPrefs.file;
  /// <summary>
  /// A fresh file per instance keeps purchases saved by one test from showing up in another.
  /// </summary>
  readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");

  public BillingTests() { PlayerPrefs.file = prefs; }

  public void Dispose() {
    PlayerPrefs.file = oldPrefs;
    File.Delete(prefs);
  }

  // Starts the framework as InitializationController does in the editor; waits for the store's billing answer.
  static ITLPIAB start() {
    Engine.reset();
    var iab = TLPIAB.create(GAClientNoOpImpl.instance, TLPIAB.EditorInitData.instance, skus);
    // The assert fails if billingSupported has not completed within runUntil's limit.
    Assert.True(Engine.runUntil(() => iab.billingSupported.isCompleted, 2));
    return iab;
  }

  /// <summary>
  /// Unwraps the completed future and then the supported-billing option, so callers rely on start
  /// finding billing supported.
  /// </summary>
  static ITLPSupportedIAB supported() { return start().billingSupported.value.get.get; }

  static A await<A>(Future<A> f) {
    Assert.True(Engine.runUntil(() => f.isCompleted, 2));
    return f.value.get;
  }

  [Fact]
  public void billingIsSupportedAndTheInventoryQueryIsRetriedOnResponse6Only() {
    OpenIAB.queried.Clear();
    // The first inventory query answers 6. Two recorded queries means one retry, and each query
    // must ask for both SKUs.
    OpenIAB.nextQueryFails(6);
    Assert.True(start().billingSupported.value.get.isDefined);
    Assert.True(Engine.runUntil(() => OpenIAB.queried.Count == 2, 4));
    Assert.All(OpenIAB.queried, q => Assert.Equal(skus, q));

    // A 3 is not retried: its failure is expected to end up in Engine.errors instead.
    OpenIAB.nextQueryFails(3);
    start();
    Assert.True(Engine.runUntil(() => Engine.errors.Any(e => e.Contains("failed with")), 2));
  }

  [Fact]
  public void aPurchaseIsUnpaidUnlessTheStoreTakesPaymentAndAConsumableIsConsumed() {
    var iab = supported();
    // Without nextPurchaseSucceeds the store takes no payment, so purchased() is empty and the SKU
    // stays unpaid.
    Assert.True(await(iab.purchaseProduct("world2").purchased()).isEmpty);
    Assert.False(iab.getPurchase("world2").purchased.value);

    OpenIAB.nextPurchaseSucceeds();
    var bought = await(iab.purchaseProduct("coins100").purchased()).get;
    Assert.Equal("coins100", bought.sku);
    Assert.True(iab.getPurchase("coins100").purchased.value);
    Assert.True(await(bought.consume()).isEmpty);
  }

  [Fact]
  public void onePurchaseAtATimeAndOnlyAlreadyOwnedOfTheStoresErrorsCountsAsBought() {
    var iab = supported();
    OpenIAB.nextPurchaseSucceeds();
    var first = iab.purchaseProduct("world2");
    // The second purchase is started while the first is still pending, so it is refused (empty)
    // while the first goes through.
    var second = iab.purchaseProduct("coins100");
    Assert.True(await(first).isDefined);
    Assert.True(await(second).isEmpty);

    // None of these codes counts as bought, and of the four failures exactly one is logged as
    // "Purchasing coins100 failed".
    foreach (var code in new[] {-1005, -1002, 6, 3}) {
      OpenIAB.nextPurchaseFails(code);
      Assert.True(await(iab.purchaseProduct("coins100")).isEmpty);
    }
    Assert.Equal(1, Engine.errors.Count(e => e.Contains("Purchasing coins100 failed")));

    // A 7 is treated as already owned, so the purchase comes back PURCHASED and is recorded as
    // paid.
    OpenIAB.nextPurchaseFails(7);
    Assert.Equal(LORVARELPurchase.State.PURCHASED, await(iab.purchaseProduct("coins100")).get.state);
    Assert.True(iab.getPurchase("coins100").purchased.value);
  }

  [Fact]
  public void eachSkusPurchaseIsKeptAcrossARestartAndRestoreKeepsIt() {
    OpenIAB.nextPurchaseSucceeds();
    await(supported().purchaseProduct("world2"));

    // Points PlayerPrefs at the same file again, so the second start reads what the first purchase
    // saved.
    PlayerPrefs.file = prefs;
    var iab = start();
    Assert.True(iab.getPurchase("world2").purchased.value);
    Assert.False(iab.getPurchase("coins100").purchased.value);
    // Restoring must keep world2 bought and must not mark coins100.
    iab.billingSupported.value.get.get.restorePurchases();
    Engine.runFor(0.1f);
    Assert.True(iab.getPurchase("world2").purchased.value);
    Assert.False(iab.getPurchase("coins100").purchased.value);
  }
}
