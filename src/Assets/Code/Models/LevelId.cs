/*
 * Two small value types keep zero-based level ids and one-based level numbers apart. Each compares
 * by its int and converts implicitly to the other by adding or subtracting one.
 */
using System;

namespace Assets.Code.Models {
  /// <summary>
  /// Zero-based level index; converts to the one-based LevelNumber, so LevelId 0 is LevelNumber 1.
  /// </summary>
  public struct LevelId : IEquatable<LevelId> {
    public LevelId(int value) { this.value = value; }
    public readonly int value;
    public bool Equals(LevelId other) => value == other.value;
    /// <summary>
    /// Null, or a boxed value of another type, is unequal. A boxed LevelId compares by value.
    /// </summary>
    public override bool Equals(object obj) => !ReferenceEquals(null, obj) && (obj is LevelId && Equals((LevelId) obj));
    public override int GetHashCode() => value;
    public static bool operator ==(LevelId left, LevelId right) => left.Equals(right);
    public static bool operator !=(LevelId left, LevelId right) => !left.Equals(right);
    /// <summary>
    /// Value 3 prints as LevelId(3).
    /// </summary>
    public override string ToString() => $"{nameof(LevelId)}({value})";
    public static implicit operator LevelNumber(LevelId id) => new LevelNumber(id.value+1);
  }

  /// <summary>
  /// One-based level number; converting back subtracts one, so LevelNumber 1 gives LevelId 0.
  /// </summary>
  public struct LevelNumber : IEquatable<LevelNumber> {
    public LevelNumber(int value) { this.value = value; }
    /// <summary>
    /// LevelNumber 3 gives LevelNumber 4; no upper bound is checked.
    /// </summary>
    public LevelNumber next => new LevelNumber(value + 1);
    public readonly int value;
    public bool Equals(LevelNumber other) => value == other.value;
    public override bool Equals(object obj) => !ReferenceEquals(null, obj) && (obj is LevelNumber && Equals((LevelNumber) obj));
    public override int GetHashCode() => value;
    public static bool operator ==(LevelNumber left, LevelNumber right) => left.Equals(right);
    public static bool operator !=(LevelNumber left, LevelNumber right) => !left.Equals(right);
    public override string ToString() => $"{nameof(LevelNumber)}({value})";
    /// <summary>
    /// The default LevelNumber holds 0 and so converts to LevelId -1. The default LevelId holds 0,
    /// which is the first level.
    /// </summary>
    public static implicit operator LevelId(LevelNumber ln) => new LevelId(ln.value-1);
  }
}
