/*
 * Builds the JSON string describing a Google Play release: app name, package, version code, APK
 * list and each IAP's SKU, price and default-language listing.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using UnityEngine;

namespace com.beltelor.LORVARELGame.BuildTools.Gradle {
  public static class GooglePlay {
    public static string publishInfoJson(
      List<string> apks, string productName, string bundleIdentifier, int bundleVersion,
      IEnumerable<IAP> iaps
    ) {
      var data = new Dictionary<string, object> {
        ["application_name"] = productName,
        ["package_name"] = bundleIdentifier,
        ["bundle_version"] = bundleVersion,
        ["apks"] = apks,
        ["iaps"] = iaps.Select(toJson).ToList()
      };

      return Json.Serialize(data);
    }

    /// <summary>
    /// Prices are always written in euro cents with currency "EUR".
    /// </summary>
    public static Dictionary<string, object> toJson(this IAP iap) {
      return new Dictionary<string, object> {
        ["sku"] = iap.androidSku,
        ["price"] = new Dictionary<string, object> {
          ["cents"] = iap.priceEuroCents,
          ["currency"] = "EUR"
        },
        ["listing"] = iap.defaultLanguageListing.toJson(),
      };
    }

    public static Dictionary<string, object> toJson(this IAPListing listing) {
      return new Dictionary<string, object> {
        ["title"] = listing.title,
        ["description"] = listing.description.nonEmptyOpt().getOrElse(" ")
      };
    }
  }
}
