/*
 * Pairs a SKU with its optional purchase record.
 */
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
    public struct SKUWithPurchase {
        public readonly LORVARELSku sku;
        public readonly Option<LORVARELPurchase> purchase;

        public SKUWithPurchase(LORVARELSku sku, Option<LORVARELPurchase> purchase) {
            this.sku = sku;
            this.purchase = purchase;
        }

        /// <summary>
        /// False when there is no purchase or when the purchase was cancelled or refunded.
        /// </summary>
        public bool isPurchased => purchase.fold(false, p => p.state == LORVARELPurchase.State.PURCHASED);
    }
}
