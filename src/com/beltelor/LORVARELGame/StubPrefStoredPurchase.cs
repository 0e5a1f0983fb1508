/*
 * Keeps a per-SKU purchased flag in player preferences, mirrored by a reactive value. The stub
 * only reads the stored flag, and its details stay None. The real subclass persists changes and
 * sets details.
 */
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame {
    public class StubPrefStoredPurchase : IPrefStoredPurchase {
        public string sku { get; }
        protected readonly PrefVal<bool> prefVal;
        protected readonly RxRef<bool> _purchased;
        public IRxVal<bool> purchased => _purchased;
        protected readonly IRxRef<Option<LORVARELSku>> _details = RxRef.a(F.none<LORVARELSku>());
        public IRxVal<Option<LORVARELSku>> details => _details;

        public StubPrefStoredPurchase(string sku) {
            this.sku = sku;
            // Key is "purchase|" plus the SKU, defaulting to false, so each SKU keeps its own
            // flag.
            prefVal = PrefVal.player.boolean("purchase|" + sku, false);
            _purchased = new RxRef<bool>(prefVal.read);
        }
    }

    class RealPrefStoredPurchase : StubPrefStoredPurchase {
        public RealPrefStoredPurchase(string sku) : base(sku) { }

        internal void applyPurchased(bool purchased) {
            // Persists first and then updates the reactive value, so subscribers see a state that
            // is already saved.
            prefVal.write(purchased);
            _purchased.value = purchased;
        }

        internal void setDetails(LORVARELSku details) =>
            _details.value = details.some();
    }
}
