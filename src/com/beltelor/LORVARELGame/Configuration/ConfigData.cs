/*
 * Typed configuration values for offerwalls, incentivized ads, banners, SuperAwesome and
 * InLocoMedia, links, in-app purchases and analytics dimensions, plus the errors that reading and
 * applying a config produce. Most are structs whose readonly fields are set once in the
 * constructor. tryRead runs a reader and turns a thrown exception into a ReadError that keeps the
 * config it came from. ApplyInitError carries such a ReadError, ConfigApplyError carries a library
 * parsing error, and programmerErrorMessage pulls text from either. IAPData answers whether the
 * no-ads purchase was made, either once as a Future or as a reactive value.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using SuperAwesome;
using IConfig = com.beltelor.LORVARELLib.Configuration.IConfig;
using LibConfig = com.beltelor.LORVARELLib.Configuration.Config;

namespace com.beltelor.LORVARELGame.Configuration {
	public struct OfferwallsCfg {
		public readonly ReadOnlyCollection<OfferwallEntry> entries;
		public readonly bool disableForNoAds;

		public OfferwallsCfg(ReadOnlyCollection<OfferwallEntry> entries, bool disableForNoAds) {
			this.entries = entries;
			this.disableForNoAds = disableForNoAds;
		}

		/// <summary>
		/// Picks one entry with chance in proportion to its weight and yields that entry's network.
		/// For example, weights 3 and 1 give the first entry about three draws in four.
		/// </summary>
		public Option<AdNetwork> randomType =>
			entries.randomElementByWeight(e => e.weight).map(e => e.type);

		public override string ToString() {
			return "Offerwalls[entries: {0}, disableForNoAds: {1}]".F(entries, disableForNoAds);
		}

		/// <summary>
		/// Two entries are equal only when both the network and the weight match. float Equals is
		/// used, so two NaN weights count as equal.
		/// </summary>
		public struct OfferwallEntry : IEquatable<OfferwallEntry> {
			public readonly AdNetwork type;
			public readonly float weight;

			public OfferwallEntry(AdNetwork type, float weight) {
				this.type = type;
				this.weight = weight;
			}

			public bool Equals(OfferwallEntry other) {
				return type == other.type && weight.Equals(other.weight);
			}

			public override bool Equals(object obj) {
				if (ReferenceEquals(null, obj)) return false;
				return obj is OfferwallEntry && Equals((OfferwallEntry) obj);
			}

			public override int GetHashCode() {
				unchecked {
					return ((int) type * 397) ^ weight.GetHashCode();
				}
			}

			public static bool operator ==(OfferwallEntry left, OfferwallEntry right) {
				return left.Equals(right);
			}

			public static bool operator !=(OfferwallEntry left, OfferwallEntry right) {
				return !left.Equals(right);
			}

			public override string ToString() {
				return "OfferwallEntry[type: {0}, weight: {1}]".F(type, weight);
			}

			/// <summary>
			/// Applies the same rule as Equals, for collections that take an IEqualityComparer
			/// instead of using the type's own equality.
			/// </summary>
			public static IEqualityComparer<OfferwallEntry> typeWeightComparer { get; } = new TypeWeightEqualityComparer();

			private sealed class TypeWeightEqualityComparer : IEqualityComparer<OfferwallEntry> {
				public bool Equals(OfferwallEntry x, OfferwallEntry y) {
					return x.type == y.type && x.weight.Equals(y.weight);
				}

				public int GetHashCode(OfferwallEntry obj) {
					// Same formula as OfferwallEntry.GetHashCode, so both ways of comparing
					// entries hash alike.
					unchecked {
						return ((int) obj.type * 397) ^ obj.weight.GetHashCode();
					}
				}
			}
		}
	}

	public struct IncentivizedCfg {
		public readonly AdNetworkEmitter adNetworks;

		public IncentivizedCfg(AdNetworkEmitter adNetworks) {
			this.adNetworks = adNetworks;
		}

		public override string ToString() {
			return "Incentivized[adNetworks: {0}]".F(adNetworks);
		}
	}

	public struct SuperAwesomeCfg {
		public readonly int bannerId;
		public readonly int interstitialId;
		public readonly int videoId;
		public readonly SABannerAd.BannerSize topBannerSize;
		public readonly SABannerAd.BannerSize bottomBannerSize;
		public readonly bool isParentalGateEnabled;

		public SuperAwesomeCfg(
			int bannerId, int interstitialId, int videoId,
			SABannerAd.BannerSize topBannerSize, SABannerAd.BannerSize bottomBannerSize,
			bool isParentalGateEnabled
		) {
			this.bannerId = bannerId;
			this.interstitialId = interstitialId;
			this.videoId = videoId;
			this.topBannerSize = topBannerSize;
			this.bottomBannerSize = bottomBannerSize;
			this.isParentalGateEnabled = isParentalGateEnabled;
		}

		public override string ToString() {
			return $"{nameof(SuperAwesomeCfg)}[" +
				$"{nameof(bannerId)}: {bannerId}, " +
				$"{nameof(interstitialId)}: {interstitialId}, " +
				$"{nameof(videoId)}: {videoId}, " +
				$"{nameof(topBannerSize)}: {topBannerSize}, " +
				$"{nameof(bottomBannerSize)}: {bottomBannerSize}, " +
				$"{nameof(isParentalGateEnabled)}: {isParentalGateEnabled}" +
			"]";
		}
	}

	public struct InLocoMediaCfg {
		public readonly string appId;
		public readonly string appSecret;

		public InLocoMediaCfg(string appId, string appSecret) {
			this.appId = appId;
			this.appSecret = appSecret;
		}

		public override string ToString() {
			// appSecret is printed as *** so the ToString text does not include it.
			return "InLocoMediaCfg[appId: {0}, appSecret: ***]".F(appId);
		}
	}

	public struct BannerCfg {
		public enum Type { Top, Bottom }

		public readonly Type type;
		public readonly AdNetworkEmitter adNetworks;

		public BannerCfg(Type type, AdNetworkEmitter adNetworks) {
			this.type = type;
			this.adNetworks = adNetworks;
		}

		public override string ToString() {
			return "Banner[type: {0}, adNetworks: {1}]".F(type, adNetworks);
		}
	}

	public class LinksCfg {
		private readonly IConfig links;
		public readonly string googlePlus;
		public readonly string twitter;
		public readonly string facebook;
		public readonly string moreGames;
		public readonly string rate;
		public readonly string web;

		/// <summary>
		/// All six links are read here when the object is built, each through getString.
		/// </summary>
		public LinksCfg(IConfig links) {
			this.links = links;
			googlePlus = get("g+");
			twitter = get("twitter");
			facebook = get("facebook");
			moreGames = get("more-games");
			rate = get("rate");
			web = get("web");
		}

		public string get(string key) { return links.getString(key); }

		/// <summary>
		/// Goes through optString rather than getString, giving an Option for the key.
		/// </summary>
		public Option<string> this[string key] => links.optString(key);

		public override string ToString() {
			return "Links({0})".F(links);
		}
	}

	public class IAPData {
		public readonly string noAdsSku;

		public IAPData(string noAdsSku) {
			this.noAdsSku = noAdsSku;
		}

		/// <summary>
		/// On unsupported platforms it resolves at once to false. Otherwise it waits for billing
		/// support: no billing gives false, and with billing the result is the no-ads purchase's
		/// purchased value read at that moment.
		/// </summary>
		public Future<bool> noAdsPurchasedF(ITLPIAB iab) =>
			supportedPlatform
				? iab.billingSupported.map(supportedOpt =>
					supportedOpt.fold(false, sIab => sIab.getPurchase(noAdsSku).purchased.value)
				)
				: Future.successful(false);

		/// <summary>
		/// Reactive form of noAdsPurchasedF. Off Android and iOS it is a fresh RxRef holding false,
		/// handed out only as a read-only IRxVal.
		/// </summary>
		public IRxVal<bool> noAdsPurchased(ITLPIAB iab) {
			if (!supportedPlatform) {
				IRxVal<bool> notPurchased = RxRef.a(false);
				return notPurchased;
			}
			return PrefStoredPurchaseProviderExts.purchaseState(iab, noAdsSku);
		}

		/// <summary>
		/// Only Android and iOS count; on any other target both purchase checks report false.
		/// </summary>
		public bool supportedPlatform =>
			AppUtils.targetPlatform == AppTargetPlatform.Android
			|| AppUtils.targetPlatform == AppTargetPlatform.iOS;

		public override string ToString() {
			return $"{nameof(IAPData)}[" +
				$"{nameof(noAdsSku)}: {noAdsSku}" +
			"]";
		}
	}

	public struct GADimensionData : IEquatable<GADimensionData> {
		public readonly ImmutableArray<GADimension> dimensions;

		public GADimensionData(ImmutableArray<GADimension> dimensions) {
			this.dimensions = dimensions;
		}

		/// <summary>
		/// Compares element by element in order, so the same dimensions in another order are not
		/// equal.
		/// </summary>
		public bool Equals(GADimensionData other) {
			return dimensions.SequenceEqual(other.dimensions);
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) return false;
			return obj is GADimensionData && Equals((GADimensionData) obj);
		}

		/// <summary>
		/// Order-sensitive like Equals: dimensions hashing to 2 and then 5 give (0*31+2)*31+5 = 67,
		/// while 5 then 2 give 157.
		/// </summary>
		public override int GetHashCode() {
			// Hashes the elements, as Equals compares them.
			return dimensions.Aggregate(0, (hash, dimension) => hash * 31 + dimension.GetHashCode());
		}

		public static bool operator ==(GADimensionData left, GADimensionData right) {
			return left.Equals(right);
		}

		public static bool operator !=(GADimensionData left, GADimensionData right) {
			return !left.Equals(right);
		}

		public override string ToString() {
			return "{0}[{1}]".F(nameof(GADimensionData), dimensions.mkString(","));
		}

		/// <summary>
		/// Each dimension becomes a key mapped to its own value string.
		/// </summary>
		public IDictionary<IDimension, string> values =>
			dimensions.toDict<GADimension, IDimension, string>(d => d, d => d.value);
	}

	public struct ReadError {
		public readonly IConfig config;
		public readonly Exception exception;

		public ReadError(IConfig config, Exception exception) {
			this.config = config;
			this.exception = exception;
		}

		/// <summary>
		/// Prints the exception through Log.exToStr, then the config it was read from.
		/// </summary>
		public override string ToString() {
			return $"{nameof(ReadError)}[\n" +
				$"exception: {Log.exToStr(exception)},\n" +
				$"config: {config}\n" +
			"]";
		}
	}

	public static class ReadErrorExts {
		/// <summary>
		/// Runs reader once. A returned value comes back as Right, and a thrown exception becomes
		/// Left as a ReadError pairing it with this config.
		/// </summary>
		public static Either<ReadError, A> tryRead<A>(this IConfig config, Fn<A> reader) {
			return F.doTry(reader).toEither.mapLeft(e => new ReadError(config, e));
		}
	}

	public static class ApplyErrorExts {
		/// <summary>
		/// Gives the ApplyInitError's text when err is one. Otherwise, for a ConfigApplyError, it
		/// gives the text of its parsing error; any other ApplyError gives None.
		/// </summary>
		public static Option<string> programmerErrorMessage(this ApplyError err) {
			var initErrorMsg = F.opt(err as ApplyInitError).map(e => e.ToString());
			return initErrorMsg
				? initErrorMsg
				: initErrorMsg | F.opt(err as ConfigApplyError).map(e => e.error.ToString());
		}
	}

	public class ApplyInitError : ApplyError {
		public readonly LibConfig.Urls Url;
		public readonly ReadError error;

		public ApplyInitError(LibConfig.Urls Url, ReadError error) {
			this.Url = Url;
			this.error = error;
		}

		public override string ToString() {
			return $"{nameof(ApplyInitError)}[\n" +
				$"{nameof(Url)}: {Url},\n" +
				$"{nameof(error)}: {error}\n" +
			"]";
		}
	}

	public class ConfigApplyError : ApplyError {
		public readonly LibConfig.ParsingError error;
		public readonly LibConfig.Urls Urls;

		public ConfigApplyError(LibConfig.ParsingError error, LibConfig.Urls Urls) {
			this.error = error;
			this.Urls = Urls;
		}

		/// <summary>
		/// Prints only the parsing error; Urls is not shown.
		/// </summary>
		public override string ToString() {
			return "{0}[{1}]".F(nameof(ConfigApplyError), error);
		}
	}
}
