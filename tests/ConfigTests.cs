/*
 * Tests game config loading against the local service that the ServiceTest base provides (service,
 * services, stopService, freePort, await). loadGameConfig follows the fetch, then cache, then
 * defaults chain, and the first test removes each source in turn. parseTlpgame reads
 * tlpgame-27.json, lets a test edit its ads section, serializes it again and applies the
 * LORVARELConfig parser, so each case differs from the stored file by one edit. The remaining
 * tests check fetch errors per URL, the two kinds of apply error, required ad sections and enums,
 * Kidoz and age-question forms, and the forceEnableAllNetworks preference.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Formats.MiniJSON;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using KidozSDK;
using UnityEngine;
using Xunit;
using LibConfig = com.beltelor.LORVARELLib.Configuration.Config;

[Collection("Engine")]
public class ConfigTests : ServiceTest {
  /// <summary>
  /// Building FKRsGameConfig inside tryRead is what turns a config that fails construction into an
  /// ApplyInitError, as the "{}" case below shows.
  /// </summary>
  static ConfigParser<GameConfigBase> fkrsParser =>
    new ConfigParser<GameConfigBase>(cfg => cfg.tryRead<GameConfigBase>(() => new FKRsGameConfig(cfg)));

  /// <summary>Loader.initialize's steps for the game config: fetch and cache it, else the cache, else the defaults.</summary>
  GameConfigBase loadGameConfig() {
    var log = Log.defaultLogger;
    var ver = new CfgVer("fkrs-2");
    var cachePath = LORVARELCache.pathFor(ver).get;
    // The version's file name is appended to each base URL, so here the request goes to
    // service/config/fkrs-2.json.
    var fetched = LORVARELConfigFetcher.fetch(ver, F.none<GeocodeResult>(), 5, new[] {service + "/config"});
    // A fetched config is cached before it is used, which is what lets the next load succeed once
    // the service is stopped.
    fetched.onSuccess(cfgSrc => LORVARELCache.store(cachePath, cfgSrc, log));
    // | takes the fetched source if the fetch succeeded, else whatever the cache holds.
    var cfgSrcOpt = await(fetched).rightValue | LORVARELCache.read(cachePath, log);
    // A source that fails to apply also falls back to the defaults.
    return cfgSrcOpt.flatMap(cfgSrc => LORVARELConfigCreator.apply(cfgSrc, fkrsParser).rightValue)
      .getOrElse(() => DefaultGameConfigs.fkrs);
  }

  [Fact]
  public void gameConfigComesFromTheServiceThenFromTheCacheThenTheDefaults() {
    var fetched = (FKRsGameConfig) loadGameConfig();
    Assert.Equal(180f, fetched.rateUs.delayTime);
    Assert.Equal(.02f, fetched.levelFinishSettings.baseCarWinningChance);
    Assert.Equal(-.15f, fetched.levelFinishSettings.randomBar.from);

    stopService();
    var cached = (FKRsGameConfig) loadGameConfig();
    // The cached config is built anew from the cache file, so it is a different object with the
    // same values.
    Assert.NotSame(fetched, cached);
    Assert.Equal(180f, cached.rateUs.delayTime);

    File.Delete(LORVARELCache.pathFor(new CfgVer("fkrs-2")).get);
    // With neither service nor cache, the very DefaultGameConfigs.fkrs instance comes back.
    Assert.Same(DefaultGameConfigs.fkrs, loadGameConfig());
  }

  [Fact]
  public void aFetchFailsWhenNoUrlGivesAConfigAndABrokenConfigDoesNotApply() {
    // Nothing listens on a free port, so this URL fails to connect.
    var dead = $"http://127.0.0.1:{freePort()}/config";
    var failure = await(LORVARELConfigFetcher.fetch(
      new CfgVer("fkrs-2"), F.none<GeocodeResult>(), 5, new[] {dead, service + "/geo"}
    )).leftValue.get;
    // Each base URL is tried in order, and its error is recorded with the full file URL. The
    // second URL reaches the service but gets a 404.
    Assert.Equal(new[] {dead + "/fkrs-2.json", service + "/geo/fkrs-2.json"}, failure.errors.Select(e => e.url));
    Assert.Contains("404", failure.errors[1].value);

    var urls = new LibConfig.Urls(new Uri(dead), new Uri(dead));
    // Truncated JSON fails to parse (ConfigApplyError), while valid JSON missing the game's fields
    // fails construction (ApplyInitError).
    Assert.IsType<ConfigApplyError>(LORVARELConfigCreator.apply(
      new ConfigJsonWithSource(urls, new CfgVer("fkrs-2"), "{\"game\": "), fkrsParser
    ).leftValue.get);
    Assert.IsType<ApplyInitError>(LORVARELConfigCreator.apply(
      new ConfigJsonWithSource(urls, new CfgVer("fkrs-2"), "{\"game\": {}}"), fkrsParser
    ).leftValue.get);
  }

  static Either<ApplyError, LORVARELConfig> parseTlpgame(Act<Dictionary<string, object>> editAds) {
    var root = (Dictionary<string, object>) Json.Deserialize(File.ReadAllText(Path.Combine(services, "config", "tlpgame-27.json")));
    // The ads section sits under the "tlpgame" key of the file's root object.
    editAds((Dictionary<string, object>) ((Dictionary<string, object>) root["tlpgame"])["ads"]);
    var urls = new LibConfig.Urls(new Uri("http://127.0.0.1/c"), new Uri("http://127.0.0.1/c"));
    return LORVARELConfigCreator.apply(
      new ConfigJsonWithSource(urls, LORVARELConfigFetcher.lorvarelGameCfgVer, Json.Serialize(root)),
      new ConfigParser<LORVARELConfig>(cfg => cfg.tryRead(() => new LORVARELConfig(cfg, F.none<GeocodeResult>(), "no-ads")))
    );
  }

  static Dictionary<string, object> sub(Dictionary<string, object> d, string key) { return (Dictionary<string, object>) d[key]; }

  [Fact]
  public void tlpgameConfigNeedsEveryNetworkSectionAndKnownValuesOfRequiredEnums() {
    var cfg = parseTlpgame(ads => { }).rightValue.get;
    Assert.Equal((false, 5f), (cfg.ogury.eulaAtInit, cfg.ogury.maxWaitForAdSeconds));
    Assert.Equal(BannerCfg.Type.Bottom, cfg.adNetBannerType(AdNetwork.RevMob).get);
    Assert.Contains(AdNetwork.AgeQuestion, cfg.forceInitAdNetworks.networks);
    Assert.True(cfg.adsEnabledWhen.adsEnabled(false) && !cfg.adsEnabledWhen.adsEnabled(true));

    // A missing network section fails construction, and an unknown required enum (banner-type)
    // fails the apply. An unknown inmobi gender only leaves gender empty.
    Assert.IsType<ApplyInitError>(parseTlpgame(ads => ads.Remove("vungle")).leftValue.get);
    Assert.True(parseTlpgame(ads => sub(ads, "startapp")["banner-type"] = "huge").leftValue.isDefined);
    Assert.True(parseTlpgame(ads => sub(ads, "inmobi")["gender"] = "other").rightValue.get.inMobi.gender.isEmpty);
  }

  [Fact]
  public void kidozModeAndAgeQuestionOptionsTakeTheirForms() {
    Assert.Equal(
      new KidozCfg.SdkButton(Kidoz.PANEL_TYPE.PANEL_BOTTOM, Kidoz.HANDLE_POSITION.CENTER),
      parseTlpgame(ads => { }).rightValue.get.kidoz.mode.rightValue.get
    );
    // The file's Kidoz mode gives an SDK button (Right). "game-button" gives the Left form, and an
    // unknown mode fails.
    Assert.True(parseTlpgame(ads => sub(ads, "kidoz")["mode"] = "game-button").rightValue.get.kidoz.mode.leftValue.isDefined);
    Assert.True(parseTlpgame(ads => sub(ads, "kidoz")["mode"] = "other").leftValue.isDefined);

    var options = parseTlpgame(ads => { }).rightValue.get.ageQuestion.options
      .Select(o => o.type.fold(n => "not-now:" + n.timeout.fold(_ => "next-session", s => s + "s"), _ => "never", a => a.value));
    Assert.Equal(new[] {"under-13", "13-plus", "not-now:next-session", "never"}, options);
    // Sets the timeout of the third age-question option, the not-now one.
    Act<Dictionary<string, object>> notNowIn(object timeout) => ads =>
      sub((Dictionary<string, object>) ((List<object>) sub(ads, "age-question")["options"])[2], "type")["timeout"] = timeout;
    Assert.Equal(300, parseTlpgame(notNowIn(300L)).rightValue.get.ageQuestion.options[2].type.fold(n => n.timeout.rightValue.get, _ => 0, _ => 0));
    // A number such as 300L is read as 300 seconds, but the string "300" is rejected.
    Assert.True(parseTlpgame(notNowIn("300")).leftValue.isDefined);
  }

  [Fact]
  public void forceEnableAllNetworksPutsEveryCapableNetworkInTheEmitters() {
    // Without the preference, the interstitial emitters are the file's: RevMob counted twice and
    // OGury once.
    Assert.Equal(
      new[] {F.t(AdNetwork.RevMob, 2), F.t(AdNetwork.OGury, 1)},
      parseTlpgame(ads => { }).rightValue.get.interstitials.get.adNetworks.itemsWithCounts
    );
    // With this preference set, every factory that supports interstitials is used with a count of
    // 1, in factory order.
    PlayerPrefs.SetInt("LORVARELConfig_forceEnableAllNetworks", 1);
    Assert.Equal(
      AdNetworkProvider.factories.Where(f => f.supportsInterstitials).Select(f => F.t(f.adNetwork, 1)),
      parseTlpgame(ads => { }).rightValue.get.interstitials.get.adNetworks.itemsWithCounts
    );
  }
}
