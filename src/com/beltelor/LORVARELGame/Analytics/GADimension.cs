/*
 * Holds a GA custom dimension as an index paired with a string, compared and hashed by both.
 */
using com.beltelor.GoogleAnalytics;
using System;

namespace com.beltelor.LORVARELGame.Analytics {
  public class GADimension : IDimension, IIndexed, IEquatable<GADimension> {
    public uint index { get; private set; }
    public readonly string value;

    public GADimension(uint index, string value) {
      this.index = index;
      this.value = value;
    }

    public bool Equals(GADimension other) {
      if (ReferenceEquals(other, null)) return false;
      if (ReferenceEquals(this, other)) return true;
      return index == other.index && string.Equals(value, other.value);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(obj, null)) return false;
      if (ReferenceEquals(this, obj)) return true;
      // Requires the exact runtime type, so an instance of a subclass never equals a plain
      // GADimension even when the fields match.
      return obj.GetType() == GetType() && Equals((GADimension) obj);
    }

    public override int GetHashCode() {
      unchecked {
        // Index 2 with value hash h gives (2 * 397) ^ h = 794 ^ h; unchecked lets large indexes
        // wrap instead of throwing.
        return ((int) index * 397) ^ value.GetHashCode();
      }
    }

    public static bool operator ==(GADimension left, GADimension right) {
      // object.Equals handles null on either side before calling the virtual Equals.
      return Equals(left, right);
    }

    public static bool operator !=(GADimension left, GADimension right) {
      return !Equals(left, right);
    }
    
    public override string ToString() {
      return string.Format("{0}[", nameof(GADimension)) +
             string.Format("{0}: {1}, ", "index", index) +
             string.Format("{0}: {1}", "value", value) + "]";
    }
  }
}
