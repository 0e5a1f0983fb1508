using System;
using System.IO;
using System.Linq;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Xunit;
using LibConfig = com.beltelor.LORVARELLib.Configuration.Config;

[Collection("Engine")]
public class ConfigTests : ServiceTest {
  static ConfigParser<GameConfigBase> fkrsParser =>
    new ConfigParser<GameConfigBase>(cfg => cfg.tryRead<GameConfigBase>(() => new FKRsGameConfig(cfg)));

  /// <summary>Loader.initialize's steps for the game config: fetch and cache it, else the cache, else the defaults.</summary>
  GameConfigBase loadGameConfig() {
    var log = Log.defaultLogger;
    var ver = new CfgVer("fkrs-2");
    var cachePath = LORVARELCache.pathFor(ver).get;
    var fetched = LORVARELConfigFetcher.fetch(ver, F.none<GeocodeResult>(), 5, new[] {service + "/config"});
    fetched.onSuccess(cfgSrc => LORVARELCache.store(cachePath, cfgSrc, log));
    var cfgSrcOpt = await(fetched).rightValue | LORVARELCache.read(cachePath, log);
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
    Assert.NotSame(fetched, cached);
    Assert.Equal(180f, cached.rateUs.delayTime);

    File.Delete(LORVARELCache.pathFor(new CfgVer("fkrs-2")).get);
    Assert.Same(DefaultGameConfigs.fkrs, loadGameConfig());
  }

  [Fact]
  public void aFetchFailsWhenNoUrlGivesAConfigAndABrokenConfigDoesNotApply() {
    var dead = $"http://127.0.0.1:{freePort()}/config";
    var failure = await(LORVARELConfigFetcher.fetch(
      new CfgVer("fkrs-2"), F.none<GeocodeResult>(), 5, new[] {dead, service + "/geo"}
    )).leftValue.get;
    Assert.Equal(new[] {dead + "/fkrs-2.json", service + "/geo/fkrs-2.json"}, failure.errors.Select(e => e.url));
    Assert.Contains("404", failure.errors[1].value);

    var urls = new LibConfig.Urls(new Uri(dead), new Uri(dead));
    Assert.IsType<ConfigApplyError>(LORVARELConfigCreator.apply(
      new ConfigJsonWithSource(urls, new CfgVer("fkrs-2"), "{\"game\": "), fkrsParser
    ).leftValue.get);
    Assert.IsType<ApplyInitError>(LORVARELConfigCreator.apply(
      new ConfigJsonWithSource(urls, new CfgVer("fkrs-2"), "{\"game\": {}}"), fkrsParser
    ).leftValue.get);
  }
}
