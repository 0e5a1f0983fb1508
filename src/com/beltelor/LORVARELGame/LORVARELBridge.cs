using System;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  /// <summary>Calls into the game's Android side.</summary>
  public static class LORVARELBridge {
    /// <summary>
    /// The country code of the device's last known location: Left when the Android side fails,
    /// None when no location is known.
    /// </summary>
    public static Future<Either<Exception, Option<string>>> countryCodeFromLastKnownLocation =>
      Future.successful(F.doTry(() =>
        Droid.javaClass("com.beltelor.LORVARELGame.LORVARELBridge")
          .CallStatic<string>("countryCodeFromLastKnownLocation").nonEmptyOpt()
      ).toEither);
  }
}
