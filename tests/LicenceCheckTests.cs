/*
 * Tests for the Android licence check, run on a reset engine with the platform set to Android only
 * for the call. check lets a test supply the licence reply: given the nonce and package name, it
 * returns a response code, the signed data and its signature. The test then reads the refusal
 * text.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using com.beltelor.LORVARELGame.Android;
using UnityEngine;
using Xunit;

[Collection("Engine")]
public class LicenceCheckTests {
  static string check(Func<long, string, Tuple<int, string, string>> reply = null) {
    Engine.reset();
    Application.platform = RuntimePlatform.Android;
    try {
      // With no reply given, the licensing service refuses, as theLicenceServiceRefuses expects.
      AndroidDevice.licensing.nextReply = reply;
      var result = LVLChecker.check(10, AndroidDevice.licensing.publicKey);
      Assert.True(Engine.runUntil(() => result.isCompleted, 10));
      // A None result becomes null here.
      return result.value.get.getOrElse((string) null);
    }
    finally { Application.platform = RuntimePlatform.LinuxEditor; }
  }

  [Fact]
  public void theLicenceServiceRefuses() {
    Assert.StartsWith("Bad response code", check());
  }

  [Theory]
  [InlineData("other key", "Cannot validate server response!")]
  [InlineData("callback code", "Response codes don't match")]
  [InlineData("nonce", "Nonce doesn't match")]
  [InlineData("package", "Package name doesn't match")]
  [InlineData("version", "Version code doesn't match")]
  [InlineData("user", "User ID is empty")]
  [InlineData("old key code", "Bad response code")]
  public void eachRuleOfTheSignedReplyRefuses(string broken, string refusal) {
    // A fresh 2048-bit RSA key that does not match the device's public key.
    var otherKey = RSA.Create(2048);
    var result = check((nonce, pkg) => {
      var version = AndroidDevice.versionCode.ToString();
      var code = broken == "old key code" ? 2 : 1;
      // Each case breaks exactly one field of the pipe-joined data, so each refusal comes from a
      // single rule.
      var data = string.Join("|",
        code, broken == "nonce" ? nonce + 1 : nonce, broken == "package" ? pkg + ".other" : pkg,
        broken == "version" ? version + "0" : version, broken == "user" ? "" : "user", "1700000000000"
      );
      // Only the "other key" case signs with the foreign key, using SHA1 with PKCS#1 padding;
      // every other case is signed by the device's own signer.
      var signature = broken == "other key"
        ? Convert.ToBase64String(otherKey.SignData(Encoding.UTF8.GetBytes(data), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1))
        : AndroidDevice.licensing.sign(data);
      // In the "callback code" case, the code passed back differs from the one inside the signed
      // data.
      return Tuple.Create(broken == "callback code" ? 2 : code, data, signature);
    });
    Assert.StartsWith(refusal, result);
  }
}
