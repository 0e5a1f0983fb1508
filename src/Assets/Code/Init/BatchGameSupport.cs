/*
 * Builds the promo code setup. A redeemed offer applies each of its features, then logs the code
 * and confirms it to the player. A refused code is logged and reported as invalid.
 */
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens.Factories;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  /// <summary>
  /// What promo codes give in this game: the feature "ALL" unlocks everything (kept), a world's
  /// prefix unlocks that world for good.
  /// </summary>
  public class BatchGameSupport {
    public static readonly BatchGameSupport instance = new BatchGameSupport();
    const string ALL = "ALL";

    /// <summary>
    /// The returned option is always defined.
    /// </summary>
    public Option<BatchSupport.Cfg> createBatchCfg(
      ImmutableArray<WorldModel> worlds, IRxRef<bool> unlockedAll, IGAClient analytics, DialogFactory dialogs
    ) => new BatchSupport.Cfg(
      offer => {
        // Features are applied one by one. A feature that equals no world's prefix unlocks
        // nothing, and the event and dialog still follow.
        foreach (var feature in offer.features) {
          if (feature == ALL) unlockedAll.value = true;
          else worlds.find(w => w.binding.prefix == feature).each(w => w.unlockPermanently());
        }
        analytics.Event(new GAEvent("Batch", "Redeemed", offer.code));
        dialogs.createShortInfo("Code redeemed!");
      },
      code => {
        analytics.Event(new GAEvent("Batch", "Refused", code));
        dialogs.createShortInfo("Invalid code");
      }
    ).some();
  }
}
