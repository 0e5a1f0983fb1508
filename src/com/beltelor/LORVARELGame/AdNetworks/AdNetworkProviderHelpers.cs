/*
 * Gives network factories two small helpers: one wraps initializer data in a result that carries
 * AdNetworkSignals.empty, and the other builds a callback that logs the network and a name.
 */
using System;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public abstract class AdNetworkProviderHelpers {
    protected static AdNetworkProvider.Factory<A>.InitializerResult createData<A>(A data) =>
      new AdNetworkProvider.Factory<A>.InitializerResult(data, AdNetworkSignals.empty);

    /// <summary>Logs that the network called back with `name`.</summary>
    protected static Action logger0(AdNetwork network, string name) => () => Log.info($"[{network}] {name}");
  }
}
