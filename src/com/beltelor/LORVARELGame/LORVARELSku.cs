using System;

namespace com.beltelor.LORVARELGame {
    public struct LORVARELSku : IEquatable<LORVARELSku> {
        public readonly string sku;
        public readonly string price;

        public LORVARELSku(string sku, string price) {
            this.sku = sku;
            this.price = price;
        }

        public override string ToString() =>
            $"{nameof(LORVARELSku)}[" +
            $"{nameof(sku)}: {sku}, " +
            $"{nameof(price)}: {price}" +
            "]";

        public bool Equals(LORVARELSku other) =>
            string.Equals(sku, other.sku) && string.Equals(price, other.price);

        /// <summary>
        /// A boxed value of another type, or null, is never equal.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) return false;
            return obj is LORVARELSku && Equals((LORVARELSku) obj);
        }

        public override int GetHashCode() {
            unchecked {
                // Multiplying by the prime 397 and XOR-ing mixes the two hashes. A null field
                // counts as hash 0. Unchecked lets overflow wrap instead of throwing.
                return ((sku != null ? sku.GetHashCode() : 0) * 397) ^ (price != null ? price.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Equality compares both sku and price, so the same sku at a different price is a
        /// different value.
        /// </summary>
        public static bool operator ==(LORVARELSku left, LORVARELSku right) => left.Equals(right);
        public static bool operator !=(LORVARELSku left, LORVARELSku right) => !left.Equals(right);
    }

    /* Purchase has 3 important properties:
     * sku - sku which was asked to buy.
     * openIABSerialized - Product name from OpenIAB which is used to perform the purchase.
     * state - state of the purchase
     * 
     * Purchased state means that our logic should register it as successful, and for that, validations should exist.
     * No matter that purchase logical success, its product should not be given until it is finished.
     */
    public struct LORVARELPurchase {
        public readonly string sku;
        public readonly string openIABSerialized;
        public readonly State state;

        public LORVARELPurchase(string sku, State state, string openIABSerialized) {
            this.sku = sku;
            this.state = state;
            this.openIABSerialized = openIABSerialized;
        }

        public enum State {
            PURCHASED, CANCELLED, REFUNDED
        }
    }
}
