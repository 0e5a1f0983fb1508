/*
 * Stands in for in-app billing without any store. Nothing in this class completes
 * billingSupported, init does nothing, and getPurchase hands out stub purchases kept per SKU.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
  class FakeTLPIAB : ITLPIAB, IPrefStoredPurchaseProvider {
    public static readonly FakeTLPIAB instance = new FakeTLPIAB();
    readonly Dictionary<string, StubPrefStoredPurchase> purchases =
      new Dictionary<string, StubPrefStoredPurchase>();

    public Future<Option<ITLPSupportedIAB>> billingSupported { get; } =
      Future.unfulfilled<Option<ITLPSupportedIAB>>();

    FakeTLPIAB() { }

    public IPrefStoredPurchase getPurchase(string sku) {
      // An unknown SKU gets a new stub stored under it, so later calls with the same SKU return
      // the same object.
      return purchases.get(sku).getOrElse(() => {
        var p = new StubPrefStoredPurchase(sku);
        purchases[sku] = p;
        return p;
      });
    }

    public void init(TLPIAB.SupportedPlatformInitData opts) { }
  }
}
