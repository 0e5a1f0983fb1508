// Stands in for the Batch promo-code service: it refuses every code, unless a test's own call makes one valid.
using System;
using System.Collections.Generic;

namespace Batch {
  /// <summary>What a redeemed code gives: the references of its features.</summary>
  public class Offer {
    public readonly string code;
    public readonly IReadOnlyList<string> features;

    public Offer(string code, IReadOnlyList<string> features) {
      this.code = code;
      this.features = features;
    }
  }

  /// <summary>Redeems codes; each valid code works once.</summary>
  public class BatchUnlock {
    static readonly Dictionary<string, string[]> validCodes = new Dictionary<string, string[]>();

    /// <summary>For tests only: the next redeem of `code` succeeds and gives `features`.</summary>
    public static void makeValid(string code, params string[] features) { validCodes[code] = features; }

    public void redeemCode(string code, Action<Offer> onSuccess, Action<string> onFailure) {
      if (validCodes.TryGetValue(code, out var features)) {
        validCodes.Remove(code);
        onSuccess(new Offer(code, features));
      }
      else onFailure(code);
    }
  }
}
