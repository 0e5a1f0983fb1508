/*
 * Fetches the game config from several base urls at once. Each url's request is bounded by the
 * timeout, and a timeout, a request error or a body that isn't a JSON object becomes an error text
 * tagged with that url. The per-url results are raced: the first good config wins, else a Failure
 * lists every url's error.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELConfigFetcher {
    /// <summary>
    /// The version the game asks for; it names the fetched file.
    /// </summary>
    public static readonly CfgVer lorvarelGameCfgVer = new CfgVer("tlpgame-27");

    /// <summary>Why each url gave no config.</summary>
    public struct Failure {
      public readonly ImmutableArray<WithUrl<string>> errors;

      public Failure(ImmutableArray<WithUrl<string>> errors) { this.errors = errors; }

      public override string ToString() { return $"{nameof(LORVARELConfigFetcher)}.{nameof(Failure)}({errors.asString()})"; }
    }

    public static Future<Either<Failure, ConfigJsonWithSource>> fetchLORVARELGameCfg(
      float timeoutS, IEnumerable<string> baseUrls, Option<GeocodeResult> geocode
    ) {
      return fetch(lorvarelGameCfgVer, geocode, timeoutS, baseUrls);
    }

    /// <summary>
    /// Asks every base url for "{base}/{version}.json" at once, with the geocode as the query
    /// ("?country=LT&amp;zip=01100"); the first answer that is a JSON object wins. The report url
    /// leaves out the query.
    /// </summary>
    public static Future<Either<Failure, ConfigJsonWithSource>> fetch(
      CfgVer version, Option<GeocodeResult> geocode, float timeoutS, IEnumerable<string> baseUrls
    ) {
      // No geocode gives an empty query; without a zip code only the country is sent, and both
      // values are escaped for the url.
      var query = geocode.fold("", g =>
        "?country=" + Uri.EscapeDataString(g.countryCode)
        + g.zipCode.value.fold("", zip => "&zip=" + Uri.EscapeDataString(zip))
      );
      return baseUrls.Select(baseUrl => {
        // With base "b", version v and a geocode for LT, the fetch url is "b/v.json?country=LT"
        // and the report url "b/v.json".
        var urls = new Config.Urls(new Uri($"{baseUrl}/{version}.json{query}"), new Uri($"{baseUrl}/{version}.json"));
        var url = urls.fetchUrl.AbsoluteUri;
        // A Left from the request means it timed out; a body is only checked to be a JSON object
        // here, and its raw text is kept to be parsed again when applied.
        return WWWRequest.get(url, timeoutS).map(e => e.fold(
          waited => F.left<string, ConfigJsonWithSource>($"timed out after {waited}"),
          www =>
            www.error != null ? F.left<string, ConfigJsonWithSource>(new WWWError(www).ToString())
            : Config.parseJson(www.text).fold(
              err => F.left<string, ConfigJsonWithSource>(err.message),
              _ => Either<string, ConfigJsonWithSource>.Right(new ConfigJsonWithSource(urls, version, www.text))
            )
        ).mapLeft(err => err.withUrl(url)));
      }).firstOfSuccessfulCollect(errs => new Failure(errs.ToImmutableArray()));
    }
  }
}
