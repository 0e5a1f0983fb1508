/*
 * Wraps OpenIAB billing. The constructor configures OpenIAB when the init data is for a supported
 * platform, then builds a future whose promise is completed by whichever of OpenIAB's
 * billing-supported or billing-not-supported events arrives first. A supported result becomes
 * Some(RealSupportedTLPIAB), and the not-supported case becomes None. billingSupported exposes
 * that same outcome typed as the interface. Purchases are cached per SKU, so each SKU maps to a
 * single RealPrefStoredPurchase.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Functional.Matching;
using com.beltelor.LORVARELLib.Logger;
using OnePF;
using Purchase = OnePF.Purchase;
using UnityEngine;
using AnyExts = com.beltelor.LORVARELLib.Extensions.AnyExts;
using SkuDetails = OnePF.SkuDetails;

namespace com.beltelor.LORVARELGame {
  class RealTLPIAB : ITLPIAB, IPrefStoredPurchaseProvider {
    public const string TAG = "TLPIAB";

    public Future<Option<RealSupportedTLPIAB>> _billingSupported { get; }
    public Future<Option<ITLPSupportedIAB>> billingSupported { get; }

    readonly Dictionary<string, RealPrefStoredPurchase> purchases =
      new Dictionary<string, RealPrefStoredPurchase>();

    public RealTLPIAB(IGAClient analytics, TLPIAB.InitData opts, ImmutableArray<string> skus) {
      _billingSupported = Future.async<Option<RealSupportedTLPIAB>>(
        p => initListeners(p, analytics, skus)
      );
      // Only widens the wrapped type to ITLPSupportedIAB, so both properties resolve to the same
      // outcome.
      billingSupported = _billingSupported.map(o => o.map<ITLPSupportedIAB>(iab => iab));
      // The as cast yields null for any other InitData, and the loop body runs only for the
      // option's value, so init is skipped in that case.
      foreach (var e in F.opt(opts as TLPIAB.SupportedPlatformInitData)) init(e);
    }

    static void init(TLPIAB.SupportedPlatformInitData opts) {
      OpenIAB.enableDebugLogging(Log.isDebug, $"[{TAG}]");
      // Android is limited to the Google store and registers its public key, iOS uses the app
      // store, and the editor gets default options.
      var options = Match.match(opts).returning<Options>()
        .when<TLPIAB.AndroidInitData>(ao => {
          var o = new Options {
            prefferedStoreNames = new[] {OpenIAB_Android.STORE_GOOGLE},
            availableStoreNames = new[] {OpenIAB_Android.STORE_GOOGLE}
          };
          o.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, ao.publicKey);
          return o;
        })
        .when<TLPIAB.IOSInitData>(_ => new Options {
          prefferedStoreNames = new[] {"appstore"},
          availableStoreNames = new[] {"appstore"}
        })
        .when<TLPIAB.EditorInitData>(_ => new Options())
        .get();
      // These settings are applied after the match, so every platform branch gets them.
      options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
      options.storeSearchStrategy = SearchStrategy.INSTALLER_THEN_BEST_FIT;
      OpenIAB.init(options);
    }

    void initListeners(
      Promise<Option<RealSupportedTLPIAB>> billingSupported, IGAClient analytics,
      ImmutableArray<string> skus
    ) {
      // Declared before the handlers so they can call it, and it is assigned before either handler
      // is subscribed.
      Action unsubscribe = null;
      Action onBillingSupported = () => {
        unsubscribe();
        if (Log.isInfo) Log.info($"[{TAG}] Billing is supported.");
        billingSupported.complete(AnyExts.some(new RealSupportedTLPIAB(this, analytics, skus)));
      };
      Action<string> onBillingNotSupported = error => {
        unsubscribe();
        if (Log.isInfo) Log.info($"[{TAG}] Billing is not supported: {error}");
        billingSupported.complete(F.none<RealSupportedTLPIAB>());
      };
      // Detaching both handlers after the first event keeps later billing events from reaching a
      // promise that is already complete.
      unsubscribe = () => {
        OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
      };

      OpenIABEventManager.billingSupportedEvent += onBillingSupported;
      OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
      // Both handlers are attached before this GameObject is created to host OpenIABEventManager,
      // the source of these events.
      new GameObject().AddComponent<OpenIABEventManager>();
    }

    public IPrefStoredPurchase getPurchase(string sku) {
      return _getPurchase(sku);
    }

    /// <summary>
    /// A null or empty SKU throws. Otherwise getOrUpdate returns the cached purchase or creates and
    /// stores a new one.
    /// </summary>
    internal RealPrefStoredPurchase _getPurchase(string sku) {
      if (string.IsNullOrEmpty(sku))
        throw new ArgumentException($"[{TAG}] sku cannot be empty", nameof(sku));
      return purchases.getOrUpdate(sku, () => new RealPrefStoredPurchase(sku));
    }
  }

  public static class RealTLPIABExts {
    public static LORVARELSku toLorvarel(this SkuDetails sku) {
      return new LORVARELSku(sku.Sku, sku.Price);
    }

    /// Best effort purchase convert
    public static LORVARELPurchase toLorvarel(this Purchase purchase) {
      // PurchaseState is cast by numeric value, so LORVARELPurchase.State must use the same
      // underlying numbers as OpenIAB's state. The serialized purchase is passed along as the
      // third argument.
      return new LORVARELPurchase(
        purchase.Sku, (LORVARELPurchase.State) purchase.PurchaseState, purchase.Serialize()
      );
    }
  }
}
