using Batch;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  /// <summary>Promo codes through Batch.</summary>
  public static class BatchSupport {
    /// <summary>What the game does with a redeemed offer, and with a refused code.</summary>
    public class Cfg {
      public readonly Act<Offer> onRedeemed;
      public readonly Act<string> onRefused;

      public Cfg(Act<Offer> onRedeemed, Act<string> onRefused) {
        this.onRedeemed = onRedeemed;
        this.onRefused = onRefused;
      }
    }

    public static BatchOps init(Cfg cfg) => new BatchOps(new BatchUnlock(), cfg);
  }

  public class BatchOps {
    readonly BatchUnlock unlock;
    readonly BatchSupport.Cfg cfg;

    public BatchOps(BatchUnlock unlock, BatchSupport.Cfg cfg) {
      this.unlock = unlock;
      this.cfg = cfg;
    }

    public void redeemCode(string code) =>
      unlock.redeemCode(code.Trim(), offer => cfg.onRedeemed(offer), c => cfg.onRefused(c));
  }
}
