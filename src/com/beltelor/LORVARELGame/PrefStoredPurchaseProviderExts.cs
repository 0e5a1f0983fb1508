/*
 * Looks up the purchase for a SKU and exposes only its reactive purchased flag.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
    public static class PrefStoredPurchaseProviderExts {
        public static IRxVal<bool> purchaseState(this IPrefStoredPurchaseProvider provider, string sku) =>
            provider.getPurchase(sku).purchased;
    }
}
