/*
 * Value holders for a build: all known parts with the enabled subset, and those parts bundled with
 * the in-app purchases.
 */
using System.Collections.Immutable;

namespace com.beltelor.LORVARELGame.BuildTools {
  public struct BuildAppParts {
    public readonly IImmutableSet<AppPart> all, enabled;

    public BuildAppParts(IImmutableSet<AppPart> all, IImmutableSet<AppPart> enabled) {
      this.all = all;
      this.enabled = enabled;
    }
  }

  public struct BuildProps {
    public readonly BuildAppParts appParts;
    public readonly ImmutableArray<Purchases.IAP> iaps;

    public BuildProps(BuildAppParts appParts, ImmutableArray<Purchases.IAP> iaps) {
      this.appParts = appParts;
      this.iaps = iaps;
    }
  }
}
