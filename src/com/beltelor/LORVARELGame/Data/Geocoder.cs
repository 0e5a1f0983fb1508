/*
 * Asks one geocoding service over HTTP and turns its plain-text answer into a country code and an
 * optional zip code, or into an error. The error is an expiry when the request times out, a WWW
 * error when the request fails, and a bad answer when the country code is not two letters.
 */
using com.beltelor.LORVARELGame.Services;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Data {
  public abstract class GeocodingError { }

  public class GeocodingBadAnswer : GeocodingError {
    public readonly string url, answer;

    public GeocodingBadAnswer(string url, string answer) {
      this.url = url;
      this.answer = answer;
    }

    public override string ToString() { return $"{nameof(GeocodingBadAnswer)}[{url}: '{answer.trimTo(100)}']"; }
  }

  public static class Geocoder {
    /// <summary>
    /// Asks one geocoding service. It answers in CSV: "country code,zip code", the zip code may be
    /// empty; the country code is two letters.
    /// </summary>
    public static Future<Either<GeocodingError, GeocoderServiceResult>> geocode(string url, float timeoutS) {
      // A Left from the request means it ran out of time; a Right with error set means the request
      // failed.
      return WWWRequest.get(url, timeoutS).map(e => e.fold(
        waited => F.left<GeocodingError, GeocoderServiceResult>(new GeocodingExpired(url, waited)),
        www => www.error != null
          ? F.left<GeocodingError, GeocoderServiceResult>(new GeocodingWWWError(new WWWError(www)))
          : parse(url, www.text)
      ));
    }

    static Either<GeocodingError, GeocoderServiceResult> parse(string url, string answer) {
      // For example, ' us , 94103 ' gives 'US' with zip 94103, 'us,' gives 'US' with no zip, and
      // 'USA' or an empty answer is a bad answer.
      var fields = answer.Trim().Split(',');
      var countryCode = fields[0].Trim();
      if (countryCode.Length != 2 || !char.IsLetter(countryCode[0]) || !char.IsLetter(countryCode[1]))
        return F.left<GeocodingError, GeocoderServiceResult>(new GeocodingBadAnswer(url, answer));
      // Fields after the second are ignored.
      var zipCode = fields.Length > 1 ? fields[1].nonEmptyOpt(trim: true) : F.none<string>();
      return Either<GeocodingError, GeocoderServiceResult>.Right(
        new GeocoderServiceResult(countryCode.ToUpperInvariant(), zipCode)
      );
    }
  }
}
