/*
 * Carries a geocoding outcome: where it came from, the country code at once and the zip code as a
 * future. A geocoding service's answer, with its optional zip code, converts into one tagged with
 * the GeocodingService source.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Data {
  public class GeocodeResult {
    public enum Source { Cache, Android, GeocodingService }

    public readonly Source source;
    public readonly string countryCode;
    public readonly Future<string> zipCode;

    public GeocodeResult(Source source, string countryCode, Future<string> zipCode) {
      this.source = source;
      this.countryCode = countryCode;
      this.zipCode = zipCode;
    }

    public override string ToString() {
      return $"GeocodeResult[source: {source}, countryCode: {countryCode}, zipCode: {zipCode.value}]";
    }
  }

  /// <summary>A geocoding service's answer.</summary>
  public class GeocoderServiceResult {
    public readonly string countryCode;
    public readonly Option<string> zipCode;

    public GeocoderServiceResult(string countryCode, Option<string> zipCode) {
      this.countryCode = countryCode;
      this.zipCode = zipCode;
    }

    public GeocodeResult toGeocodeResult =>
      new GeocodeResult(GeocodeResult.Source.GeocodingService, countryCode, zipCode.toFuture());

    public override string ToString() { return $"GeocoderServiceResult[{countryCode}, zip: {zipCode}]"; }
  }
}
