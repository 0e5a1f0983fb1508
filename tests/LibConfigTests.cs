/*
 * Tests for reading a parsed JSON config by dotted path, all sharing one config. get methods throw
 * on a missing key or a wrong type, while opt methods give None in both cases.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Configuration;
using Xunit;

public class LibConfigTests {
  /// <summary>
  /// Takes the Right of the parse, so only valid JSON object input works here.
  /// </summary>
  static IConfig parse(string json) { return Config.parseJson(json).rightValue.get; }

  static readonly IConfig cfg = parse(
    @"{""ads"": {""enabled-when"": {""value"": ""never""}, ""count"": 3, ""ids"": [""a"", ""b""]},
       ""timeout"": ""next-session"", ""uints"": [1, -2]}"
  );

  [Fact]
  public void dottedPathsReachNestedValues() {
    Assert.Equal("never", cfg.getString("ads.enabled-when.value"));
    // Walking sub-configs step by step gives the same value as the dotted path.
    Assert.Equal("never", cfg.getSubConfig("ads").getSubConfig("enabled-when").getString("value"));
    Assert.Equal(new[] {"a", "b"}, cfg.getList("ads.ids", Config.stringParser).ToArray());
  }

  [Fact]
  public void missingKeyThrowsAndOptGivesNone() {
    Assert.Throws<KeyNotFoundException>(() => cfg.getString("ads.missing"));
    Assert.Throws<KeyNotFoundException>(() => cfg.getSubConfig("nope.deeper"));
    Assert.True(cfg.optString("ads.missing").isEmpty);
    Assert.True(cfg.optSubConfig("nope.deeper").isEmpty);
  }

  [Fact]
  public void wrongTypeThrowsOnGetAndIsNoneOnOpt() {
    Assert.Throws<FormatException>(() => cfg.getInt("timeout"));
    Assert.Throws<FormatException>(() => cfg.getString("ads.count"));
    // ToArray makes the whole list be read, including -2, which the uint parser refuses.
    Assert.Throws<FormatException>(() => cfg.getList("uints", Config.uintParser).ToArray());
    Assert.True(cfg.optInt("timeout").isEmpty);
    // "ads" holds an object, so optString gives None instead of a string.
    Assert.True(cfg.optString("ads").isEmpty);
    Assert.Equal("next-session", cfg.optString("timeout").get);
    // A top-level JSON array is not a config, so parsing gives a Left.
    Assert.True(Config.parseJson("[1]").leftValue.isDefined);
  }
}
