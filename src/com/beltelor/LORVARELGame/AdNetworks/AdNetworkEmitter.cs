/*
 * Builds ad-network carousels for one ad type from configuration, and maps each network to and
 * from its config name. AdNetworkNames holds a two-way map between AdNetwork values and config
 * strings. The config apply overload reads a start index and a list of name/count entries,
 * resolves each name back to an AdNetwork through that map, and hands the pairs to the typed apply
 * overload. That overload picks the start-index strategy and builds the emitter, which keeps its
 * type and strategy and answers whether a network occurs among its counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public static class AdNetworkNames {
    /// <summary>
    /// Forward lookup in map; apply uses the same map in the other direction to turn config strings
    /// back into networks.
    /// </summary>
    public static string name(this AdNetwork network) {
      return map[network];
    }

    public static readonly BiMap<AdNetwork, string> map = new BiMap<AdNetwork, string> {
      { AdNetwork.AdBuddiz, "adbuddiz" },
      { AdNetwork.AdColony, "adcolony" },
      { AdNetwork.AdMob, "admob" },
      { AdNetwork.Appodeal, "appodeal" },
      { AdNetwork.UnityAds, "unityads" },
      { AdNetwork.AppLovin, "applovin" },
      { AdNetwork.Chartboost, "chartboost" },
      { AdNetwork.iAd, "iad" },
      { AdNetwork.InMobi, "inmobi" },
      { AdNetwork.Inneractive, "inneractive" },
      { AdNetwork.RevMob, "revmob" },
      { AdNetwork.Vungle, "vungle" },
      { AdNetwork.MoPub, "mopub" },
      { AdNetwork.StartApp, "startapp" },
      { AdNetwork.Supersonic, "supersonic" },
      { AdNetwork.Smaato, "smaato" },
      { AdNetwork.OGury, "ogury" },
      { AdNetwork.SuperAwesome, "superawesome" },
      { AdNetwork.SuperAwesomeVideo, "superawesome-video" },
      { AdNetwork.SupersonicVideo, "supersonic-video" },
      { AdNetwork.InLocoMedia, "inlocomedia" },
      {AdNetwork.Kidoz, "kidoz"},
      { AdNetwork.AgeQuestion, "age-question" },
      { AdNetwork.TestNetwork, "test-network" },
      {AdNetwork.Wildtangent, "wildtangent"}
    };
  }

  public class AdNetworkEmitter : CarouselEmitter<AdNetwork> {
    public readonly StartIndex startIndex;
    public readonly Type type;

    /// <summary>
    /// Strategy for where enumeration over the carousel starts; each implementation delegates to a
    /// CarouselEmitter enumerator.
    /// </summary>
    public interface StartIndex {
      IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce);
    }

    public class StaticStartIndex : StartIndex {
      public readonly int index;

      public StaticStartIndex(int index) {
        this.index = index;
      }

      public IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce) {
        return ce.GetEnumerator(index);
      }

      public override string ToString() {
        return string.Format("StaticStartIndex({0})", index);
      }
    }

    public class RandomStartIndex : StartIndex {
      public IEnumerator<AdNetwork> GetEnumerator(CarouselEmitter<AdNetwork> ce) {
        return ce.GetRandomSkipEnumerator();
      }
    }

    public enum Type : byte {
      Banner, Interstitial, Incentivized
    }

    public static AdNetworkEmitter apply(Type type, IConfig config) {
      var startIndex = config.getInt("start-index");
      // Select is deferred, so each name lookup and count read runs only when the sequence is
      // enumerated, not at this line.
      var networks = config.getSubConfigList("networks").Select(c => F.t(
        AdNetworkNames.map[c.getString("name")],
        c.getInt("count")
      ));
      return apply(type, startIndex, networks);
    }

    public static AdNetworkEmitter apply(Type type, int startIndex, IEnumerable<Tpl<AdNetwork, int>> networks) {
      var emitter = new AdNetworkEmitter(
        type,
        startIndex >= 0 ? (StartIndex) new StaticStartIndex(startIndex) : new RandomStartIndex(),
        networks
      );
      if (Log.isDebug) Log.rdebug(string.Format("AdNetworkEmitter for {0} : {1}", type, emitter));
      return emitter;
    }

    public AdNetworkEmitter(Type type, StartIndex startIndex, IEnumerable<Tpl<AdNetwork, int>> counts) : 
    base(counts) {
      this.startIndex = startIndex;
      this.type = type;
    }

    public override string ToString() {
      return string.Format(
        "AdNetworkEmmiter[{0}, {1}, counts: {2}]", type, startIndex, itemsWithCounts.asString()
      );
    }

    /// <summary>
    /// Linear scan of the inherited counts; returns true as soon as any entry's network matches,
    /// whatever its count.
    /// </summary>
    public bool networkEnabled(AdNetwork network) {
      foreach (var itemsWithCount in itemsWithCounts) if (itemsWithCount._1 == network) return true;
      return false;
    }
  }
}
