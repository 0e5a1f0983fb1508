/*
 * Verifies a license response from LVLService: the signed payload is checked against its RSA
 * signature with the given public key, then parsed and compared field by field with the unsigned
 * response. Results arrive as a successful Future of an Option, where None means the license
 * passed and Some holds an error message, so a failed check never fails the Future itself. The
 * string overload only decodes a base64 key and delegates.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.Cryptography;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Event;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using static System.Convert;
using static com.beltelor.LORVARELLib.Functional.F;

namespace com.beltelor.LORVARELGame.Android {
  public static class LVLChecker {
    /// <summary>
    /// Checks if this APK was originally downloaded from Play Store.
    /// timeoutS is a timeout in seconds to wait for APK to be checked.
    /// </summary>
    public static Future<Option<string>> check(float timeoutS, string base64PublicKey) {
      return check(timeoutS, FromBase64String(base64PublicKey));
    }

    /// <summary>
    /// Checks if this APK was originally downloaded from Play Store.
    /// timeoutS is a timeout in seconds to wait for APK to be checked.
    /// </summary>
    public static Future<Option<string>> check(float timeoutS, byte[] publicKey) {
      // Every failure branch returns an already completed Future holding Some(message), so it has
      // the same type as the success branch.
      Fn<string, Future<Option<string>>> failedFuture = msg =>
        Future.successful(msg.some());

      // A service exception becomes its ToString text as the error message, while a received
      // response goes through verification.
      return LVLService.check(timeoutS).flatMap(responseTry => responseTry.fold(
        response => {
          // First we need to check signature
          var signedData = Encoding.UTF8.GetBytes(response.signedData);
          var signature = FromBase64String(response.signature);
          
          var signatureOk = CryptUtil.VerifySignature_2048_Bit_PKCS1_v1_5(
            signedData, signature, publicKey
          );

          if (!signatureOk) return failedFuture("Cannot validate server response!");
          // Parsing happens only after the signature passes. A parse error and a field mismatch
          // both end in failedFuture, and only a clean comparison yields None.
          return ResponseData.parse(response.signedData).fold(
            failedFuture,
            rd => check(response, rd).fold(
              () => Future.successful(F.none<string>()),
              failedFuture
            )
          );
        },
        ex => failedFuture(ex.ToString())
      ));
    }

    /// None if successful, some with error message if not.
    static Option<string> check(LVLService.Response response, ResponseData parsedData) {
      Fn<string, Option<string>> error = prefix =>
        $"{prefix}: [response={response}] [parsed={parsedData}]".some();

      // The fields are checked in this order and only the first mismatch is reported, with both
      // records appended by error.
      if (response.responseCode != parsedData.responseCode) return error("Response codes don't match");
      if (response.nonce != parsedData.nonce) return error("Nonce doesn't match");
      if (response.packageName != parsedData.packageName) return error("Package name doesn't match");
      if (response.versionCode != parsedData.versionCode) return error("Version code doesn't match");
      // Matching fields are not enough: the payload also needs a non-empty user ID and response
      // code 0.
      if (string.IsNullOrEmpty(parsedData.userId)) return error("User ID is empty");
      if (parsedData.responseCode != 0) return error("Bad response code");
      return F.none<string>();
    }

    struct ResponseData {
      public readonly int responseCode;
      public readonly long nonce, timestamp;
      public readonly string packageName, versionCode, userId, extra;

      public ResponseData(
        int responseCode, long nonce, long timestamp, string packageName, string versionCode, 
        string userId, string extra
      ) {
        this.responseCode = responseCode;
        this.nonce = nonce;
        this.timestamp = timestamp;
        this.packageName = packageName;
        this.versionCode = versionCode;
        this.userId = userId;
        this.extra = extra;
      }

      public override string ToString() {
        return $"responseCode: {responseCode}, nonce: {nonce}, timestamp: {timestamp}, packageName: {packageName}, versionCode: {versionCode}, userId: {userId}, extra: {extra}";
      }

      /// <summary>
      /// Everything after the first colon is extra data, or "" when there is no colon, and the rest
      /// splits on '|'. For "0|42|pkg|7|uid|1000:x" this gives code 0, nonce 42, package pkg,
      /// version 7, user uid, timestamp 1000 and extra "x". Fields past the sixth are ignored.
      /// </summary>
      public static Either<string, ResponseData> parse(string signedData) {
        var split = signedData.Split(new [] {':'}, 2);
        var data = split[0];
        var extraData = split.get(1).getOrElse("");
        var fields = data.Split('|');
        if (fields.Length < 6) return F.left<string, ResponseData>("Wrong number of fields.");

        var responseCodeE = fields[0].parseInt();
        var nonceE = fields[1].parseLong();
        var packageName = fields[2];
        var versionCode = fields[3];
        var userId = fields[4];
        var timestampE = fields[5].parseLong();

        // The three numeric fields are chained, so the first one that fails to parse supplies the
        // Left error.
        return responseCodeE.flatMapRight(responseCode =>
        nonceE.flatMapRight(nonce =>
        timestampE.mapRight(timestamp =>
          new ResponseData(responseCode, nonce, timestamp, packageName, versionCode, userId, extraData)
        )));
      }
    }
  }
}
