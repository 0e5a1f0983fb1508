using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;

namespace Assets.Code.GameType {
  /// <summary>The Advanced edition: fuel, refilled from the store.</summary>
  public class DataForGameTypeAdvanced : DataForGameType {
    public IAP refillFuel;

    protected override IEnumerable<IAP> editionIaps => new[] {refillFuel};
  }
}
