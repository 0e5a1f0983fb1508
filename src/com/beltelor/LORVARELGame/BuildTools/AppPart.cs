/*
 * Maps part name strings to AppPartType values and back, and describes one app part: its kind,
 * info file path, the part types it depends on and clashes with, and its Android native paths.
 * Names go through one two-way table, so parseAppPartType and asString agree on the text. Together
 * with readKind, this lets toJsonDict output be read back. Reading a part from JSON is handed to
 * AppPartReader, which yields either a list of error messages or the part. AppPartConflicts pairs
 * each part with the parts it clashes with and renders them as text.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame.BuildTools {
	public static class AppPartTypeExts {
		/// <summary>
		/// Two-way table: the string key is the part name, and looking up by AppPartType gives the
		/// same string back. No name or type appears twice here.
		/// </summary>
		private static readonly BiMap<string, AppPartType> map = new BiMap<string, AppPartType> {
			{ "admob", AppPartType.AdMob },
			{ "vungle", AppPartType.Vungle },
			{ "revmob", AppPartType.RevMob },
			{ "unityads", AppPartType.UnityAds },
			{ "adbuddiz", AppPartType.AdBuddiz },
			{ "chartboost", AppPartType.Chartboost },
			{ "adcolony", AppPartType.AdColony },
			{ "inmobi", AppPartType.InMobi },
			{ "applovin", AppPartType.AppLovin },
			{ "ogury", AppPartType.OGury },
			{ "mopub", AppPartType.MoPub },
			{ "prime_iap", AppPartType.PrimeIAP },
			{ "startapp", AppPartType.StartApp },
			{ "supersonic", AppPartType.Supersonic },
			{ "smaato", AppPartType.Smaato },
			{ "batch", AppPartType.Batch },
			{ "openiab", AppPartType.OpenIAB },
			{ "superawesome", AppPartType.Superawesome },
			{ "inlocomedia", AppPartType.Inlocomedia },
			{ "wapstart", AppPartType.WapStart },
			{ "kidoz", AppPartType.Kidoz },
			{ "inneractive", AppPartType.Inneractive },
			{ "wildtangent", AppPartType.Wildtangent },
			{ "giftiz", AppPartType.Giftiz },
			{ "prime31_menuitem", AppPartType.Prime31MenuItem },
			{ "google_play_services", AppPartType.GooglePlayServices },
			{ "tlpgame_standard_ads", AppPartType.LORVARELGameStandardAds },
			{ "tlpgame_standard_appodeal_ads", AppPartType.LORVARELGameStandardAppodealAds },
			{ "tlpgame_standard_shared_ads", AppPartType.LORVARELGameStandardSharedAds },
			{ "tlpgame_ads", AppPartType.LORVARELGameAds },
			{ "tlpgame_config", AppPartType.LORVARELGameConfig },
			{ "tlpgame", AppPartType.LORVARELGame },
			{ "appodeal", AppPartType.Appodeal },
			{ "firebase", AppPartType.Firebase },
		};

		/// <summary>
		/// Right holds the type for a listed name; any other text gives Left with a message that
		/// quotes it.
		/// </summary>
		public static Either<string, AppPartType> parseAppPartType(this string s) =>
			map.get(s).toRight("Unknown part name '{0}'".F(s));

		/// <summary>
		/// Reverse lookup through the same table, so the result parses back to t with
		/// parseAppPartType.
		/// </summary>
		public static string asString(this AppPartType t) => map[t];
	}

	public struct AppPartConflicts {
		/// <summary>
		/// Each tuple pairs a part with the list of parts it conflicts with.
		/// </summary>
		public readonly ImmutableList<Tpl<AppPart, ImmutableList<AppPart>>> conflicts;

		public AppPartConflicts(ImmutableList<Tpl<AppPart, ImmutableList<AppPart>>> conflicts) {
			this.conflicts = conflicts;
		}

		/// <summary>
		/// One line per tuple, e.g. AdMob clashing with Vungle and MoPub gives "AdMob -&gt; Vungle,
		/// MoPub". An empty list joins to an empty string, which is replaced by "no conflicts".
		/// </summary>
		public string asString => conflicts.Select(t => "{0} -> {1}".F(t._1.type, t._2.Select(p => p.type).mkString(", ")))
			.mkString("\n").nonEmptyOpt().getOrElse("no conflicts");
	}

	public struct AppPart: IEquatable<AppPart> {
		public enum Kind { Required, Library, Standalone }
		public readonly AppPartType type;
		public readonly Kind kind;
		public readonly PathStr infoFilePath;
		/// <summary>
		/// Holds part types, not parts; filterDependencies resolves them against a list of parts.
		/// </summary>
		public readonly ImmutableList<AppPartType> dependencyNames;
		public readonly ImmutableList<AppPartType> conflictsWith;
		public readonly ImmutableList<PathStr> androidNative;

		public const string JKEY_NAME = "name";
		public const string JKEY_KIND = "kind";
		public const string JKEY_DEPS = "dependencies";
		public const string JKEY_CONFLICTS = "conflicts";

		public AppPart(AppPartType type, Kind kind, PathStr infoFilePath, 
			ImmutableList<AppPartType> dependencyNames, ImmutableList<AppPartType> conflictsWith,
			ImmutableList<PathStr> androidNative
		) {
			this.type = type;
			this.kind = kind;
			this.infoFilePath = infoFilePath;
			this.dependencyNames = dependencyNames;
			this.androidNative = androidNative;
			this.conflictsWith = conflictsWith;
		}

		public bool Equals(AppPart other) {
			return type == other.type && kind == other.kind && infoFilePath.Equals(other.infoFilePath) && 
				Equals(dependencyNames, other.dependencyNames) && conflictsWith.Equals(other.conflictsWith) &&
				androidNative.Equals(other.androidNative);
		}

		public override bool Equals(object obj) {
			if (ReferenceEquals(null, obj)) return false;
			return obj is AppPart && Equals((AppPart) obj);
		}

		/// <summary>
		/// Starts from the type and, for each further field, multiplies by the prime 397 and XORs
		/// in that field's hash. unchecked lets the products wrap instead of throwing when overflow
		/// checking is on.
		/// </summary>
		public override int GetHashCode() {
			unchecked {
				int hashCode = (int) type;
				hashCode = (hashCode*397) ^ (int) kind;
				hashCode = (hashCode*397) ^ infoFilePath.GetHashCode();
				hashCode = (hashCode*397) ^ (dependencyNames != null ? dependencyNames.GetHashCode() : 0);
				hashCode = (hashCode*397) ^ conflictsWith.GetHashCode();
				hashCode = (hashCode*397) ^ androidNative.GetHashCode();
				return hashCode;
			}
		}

		public static bool operator ==(AppPart left, AppPart right) {
			return left.Equals(right);
		}

		public static bool operator !=(AppPart left, AppPart right) {
			return !left.Equals(right);
		}

		public override string ToString() {
			return $"{nameof(AppPart)}[" +
				$"{nameof(type)}: {type}, " + 
				$"{nameof(kind)}: {kind}, " + 
				$"{nameof(infoFilePath)}: {infoFilePath}, " +
				$"{nameof(dependencyNames)}: [{dependencyNames.mkString(", ")}], " +
				$"{nameof(conflictsWith)}: [{conflictsWith.mkString(", ")}], " +
				$"{nameof(androidNative)}: [{androidNative.mkString(", ")}]" +
			"]";
		}

		/// <summary>
		/// Filters dependencies out of all parts.
		/// </summary>
		public IEnumerable<AppPart> filterDependencies(IEnumerable<AppPart> allParts) {
			// A lambda inside a struct method cannot capture this, so the struct is copied into a
			// local first.
			var self = this;
			// Keeps the order of allParts and any duplicates in it. A dependency type with no
			// matching part is simply absent from the result.
			return allParts.Where(p => self.dependencyNames.Contains(p.type));
		}

		/// <summary>
		/// The name from the table in upper case, e.g. GooglePlayServices gives
		/// "PART_GOOGLE_PLAY_SERVICES".
		/// </summary>
		public string define => "PART_{0}".F(type.asString().ToUpper());

		public static Either<ImmutableList<string>, AppPart> read(PathStr partDir, PathStr infoFilePath, Dictionary<string, object> json, bool strictMode) =>
			new AppPartReader(partDir, infoFilePath, json, strictMode).read();

		/// <summary>
		/// Accepts the lowercase names that toJsonDict writes. Matching is exact, so "Required"
		/// gives Left.
		/// </summary>
		public static Either<string, Kind> readKind(string name) {
			switch (name) {
				case "required":
					return Either<string, Kind>.Right(Kind.Required);
				case "library":
					return Either<string, Kind>.Right(Kind.Library);
				case "standalone":
					return Either<string, Kind>.Right(Kind.Standalone);
				default:
					return Either<string, Kind>.Left("Unknown app part kind: '{0}'".F(name));
			}
		}

		/// <summary>
		/// Writes only name, kind, dependencies and conflicts; infoFilePath and androidNative are
		/// not included.
		/// </summary>
		public Dictionary<string, object> toJsonDict() {
			var d = new Dictionary<string, object>();
			// Part names are written as parseAppPartType reads them.
			d.Add(JKEY_NAME, type.asString());
			// Kind.Standalone becomes "standalone", the form readKind accepts.
			d.Add(JKEY_KIND, kind.ToString().ToLower());
			d.Add(JKEY_DEPS, dependencyNames.Select(_ => _.asString()).ToList());
			d.Add(JKEY_CONFLICTS, conflictsWith.Select(_ => _.asString()).ToList());
			return d;
		}

		public string toJson() { return Json.Serialize(toJsonDict()); }
	}
}
