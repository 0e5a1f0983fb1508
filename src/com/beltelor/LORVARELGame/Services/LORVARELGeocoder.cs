/*
 * Tries each configured geocoding URL with Geocoder.geocode and tags every result or error with
 * the URL it came from. The overall future resolves with the first success, or with a Failure that
 * holds all the errors. A player preference keeps the last result as a short string.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.Services {
  /// <summary>
  /// Geocodes via web-api and caches result in PlayerPreferences.
  /// </summary>
  public static class LORVARELGeocoder {
    static readonly string[] geocodingUrls =
      LORVARELSettings.geocodingUrls;

    /// <summary>
    /// Stored as "none" or "countryCode|zip". For example, country "LT" with zip "01100" becomes
    /// "LT|01100". If the zip future has no value yet, the entry becomes "LT|", because
    /// zipCode.value falls back to "".
    /// </summary>
    public static readonly PrefVal<Option<GeocodeResult>> cache =
      PrefVal.player.custom(
        "lorvarel-geocoder-cache-v2", F.none<GeocodeResult>(),
        rOpt => rOpt.fold("none", r => $"{r.countryCode}|{r.zipCode.value.getOrElse("")}"),
        s => {
          const string NONE = "none";
          if (s == NONE) return F.none<GeocodeResult>();
          // Reading "LT|" splits into "LT" and "", and nonEmptyOpt turns the empty part into no
          // zip. The restored result is marked with Source.Cache.
          var parts = s.Split('|');
          var cc = parts[0];
          var zipOpt = parts[1].nonEmptyOpt().toFuture();
          return new GeocodeResult(
            GeocodeResult.Source.Cache, cc, zipOpt
          ).some();
        }
      );


    /// <summary>
    /// Holds every URL's error for the case where no geocoding URL succeeded.
    /// </summary>
    public struct Failure {
      public readonly ImmutableArray<WithUrl<GeocodingError>> errors;
      public Failure(ImmutableArray<WithUrl<GeocodingError>> errors) { this.errors = errors; }
      public override string ToString() => $"{nameof(LORVARELGeocoder)}.{nameof(Failure)}({errors.asString()})";
    }

    const string CACHE_NONE = "none";

    /// <summary>
    /// The timeout is passed to each per-URL request. firstOfSuccessfulCollect resolves with the
    /// first successful result, otherwise it collects the errors into an ImmutableArray, which
    /// mapLeft wraps in Failure.
    /// </summary>
    public static Future<Either<Failure, WithUrl<GeocoderServiceResult>>> fetch(
      float geocodingTimeoutS
    ) =>
      geocodingUrls
        .Select(url =>
          Geocoder.geocode(url, geocodingTimeoutS)
            .map(
              e => e.map(
                err => err.withUrl(url), result => result.withUrl(url)
              )
            )
        )
        .firstOfSuccessfulCollect(errs => errs.ToImmutableArray())
        .map(e => e.mapLeft(errs => new Failure(errs)));
  }


  public class GeocodingWWWError : GeocodingError {
    public readonly WWWError error;
    /// <summary>
    /// Read from the request held inside the wrapped WWWError rather than stored separately.
    /// </summary>
    public string url => error.www.url;

    public GeocodingWWWError(WWWError error) { this.error = error; }

    public override string ToString() =>
      $"{nameof(GeocodingWWWError)}[{nameof(url)}: {url}, {nameof(error)}: {error}]";
  }

  /// <summary>
  /// Records the URL whose request ran out of time and the timeout that applied to it.
  /// </summary>
  public class GeocodingExpired : GeocodingError {
    public readonly Duration timeout;
    public string url { get; }

    public GeocodingExpired(string url, Duration timeout) {
      this.url = url;
      this.timeout = timeout;
    }

    public override string ToString() => $"{nameof(GeocodingExpired)}[{url}, {timeout}]";
  }
}
