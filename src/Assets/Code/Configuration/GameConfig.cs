/*
 * Turns the "game" section of a remote config into immutable settings objects. GameConfigBase
 * reads the rate-us, play-button, general and init sections that every game shares, and
 * FKRsGameConfig and AdvancedGameConfig read their extra sections after the base constructor has
 * run. Each section is read with getSubConfig and mapVal into a readonly struct, so no value
 * changes after construction. The public constructors take ready-made structs instead, and
 * DefaultGameConfigs uses them to build the fallback values for each game type.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using Rackspace.Collections.Immutable;
using LORVARELConfig = com.beltelor.LORVARELLib.Configuration.Config;

namespace Assets.Code.Configuration {
  // All of these classes can be created remotely through the config.
  // If any of these fields are modified you should increment the version in order for game screens to update
  // to use new values from the config as the game could already have had the config values saved locally.
  // Based on those versions you should provide game with default settings if value is missing from the config.
  // see AdvancedGameConfig, FKRsGameConfig, PonyGameConfig for examples.
  public abstract class GameConfigBase {
    /// <summary>
    /// Settings from the sections every game shares, each a readonly struct assigned once in a
    /// constructor.
    /// </summary>
    public readonly RateUsData rateUs;
    public readonly PlayButtonPosNew playButtonPosNew;
    public readonly GeneralGameSettings general;
    public readonly InitGameSettings init;

    /// <summary>
    /// Builds a config from values already in hand, with no parsing; the derived positional
    /// constructors forward here when DefaultGameConfigs builds its defaults.
    /// </summary>
    public GameConfigBase(RateUsData rateUs, PlayButtonPosNew playButtonPosNew, GeneralGameSettings general,
      InitGameSettings init) {
      this.rateUs = rateUs;
      this.playButtonPosNew = playButtonPosNew;
      this.general = general;
      this.init = init;
    }

    /// <summary>
    /// Parses the shared sections. Derived constructors run this first and then fetch the "game"
    /// sub-config again for their own sections.
    /// </summary>
    protected GameConfigBase(IConfig rootConfig) {
      var game = rootConfig.getSubConfig("game");

      // Every section follows this shape: getSubConfig selects the section by name and mapVal
      // turns it into one struct built from the keys read inside the lambda.
      rateUs = game.getSubConfig("rate-us").mapVal(cfg => new RateUsData(cfg.getFloat("delay-time")));

      // The three floats are passed by position as right, top and scale, which matches the order
      // of the constructor's parameters.
      playButtonPosNew = game.getSubConfig("play-button-position")
        .mapVal(cfg => new PlayButtonPosNew(cfg.getFloat("right"), cfg.getFloat("top"), cfg.getFloat("scale")));

      // Chains two steps: each list entry is first read with the string parser, and only that
      // result is passed through flatMap to ScreenEnum2.getEnumFromScreenName, which yields the
      // ScreensEnum.
      var screensParser = new LORVARELConfig.Parser<ScreensEnum>(obj => LORVARELConfig.stringParser.Invoke(obj).flatMap(ScreenEnum2.getEnumFromScreenName));
      // Both screen lists are copied into ImmutableArray values. The two start-screen flags are
      // read with dotted keys from this same section.
      general = game.getSubConfig("general-settings").mapVal(cfg => new GeneralGameSettings(
        cfg.getBool("always-refresh-banner"), cfg.getList("show-banner-screens", screensParser).ToImmutableArray(),
        cfg.getList("show-offerwall-screens", screensParser).ToImmutableArray(),
        cfg.getBool("start-screen.more-games-enabled"), cfg.getBool("start-screen.rate-us-enabled")));

      // Both values are read as unsigned integers, config count first and ads count second, to
      // match the parameters of InitGameSettings; the built-in defaults use 1 and 2.
      init = game.getSubConfig("init").mapVal(cfg =>
        new InitGameSettings(
          cfg.getUInt("lorvarel-config-at-nth-level-load"), cfg.getUInt("lorvarel-ads-at-nth-level-load")
        ));
    }

    /// <summary>
    /// Lists rateUs, playButtonPosNew and general through each struct's own ToString; init is not
    /// included in the output.
    /// </summary>
    public override string ToString() =>
      "GameConfig[" + $"{nameof(rateUs)}: {rateUs}" + $"{nameof(playButtonPosNew)}: {playButtonPosNew}" +
      $"{nameof(general)}: {general}" + "]";
  }

  /// <summary>
  /// Adds car selection, kids, coin price and level finish reward settings to the shared ones.
  /// </summary>
  public class FKRsGameConfig : GameConfigBase {
    /// <summary>
    /// Version 2 here, while the pony and advanced configs are at 1; it is a compile-time constant,
    /// so its value is built into any code that reads it.
    /// </summary>
    public const uint version = 2;
    // Unique fields.  
    public readonly CarSelectCfg carSelectCfg;
    /// <summary>
    /// Comes from the same "general-settings" section as the base class's general field, but keeps
    /// two different keys from it.
    /// </summary>
    public readonly GeneralGameSettingsKids generalKids;
    public readonly CoinCurrencySettings coinCurrencySettings;
    /// <summary>
    /// Built from the "coin-prices" section, not from a section of its own; see the constructor.
    /// </summary>
    public readonly LevelFinishRewards levelFinishSettings;
    /// <summary>
    /// Takes every field ready-made and passes the four shared ones to the base; the fkrs defaults
    /// are built this way.
    /// </summary>
    public FKRsGameConfig(RateUsData rateUs, PlayButtonPosNew playButtonPosNew, GeneralGameSettings general,
      InitGameSettings init, CarSelectCfg carSelectCfg, GeneralGameSettingsKids generalKids,
      CoinCurrencySettings coinCurrencySettings, LevelFinishRewards levelFinishSettings) : base(
      rateUs, playButtonPosNew, general, init) {
      this.carSelectCfg = carSelectCfg;
      this.generalKids = generalKids;
      this.coinCurrencySettings = coinCurrencySettings;
      this.levelFinishSettings = levelFinishSettings;
    }

    /// <summary>
    /// The base constructor runs first, so the shared fields are already set before this reads
    /// car-select, general-settings and coin-prices from the same "game" sub-config.
    /// </summary>
    public FKRsGameConfig(IConfig rootConfig) : base(rootConfig) {
      var game = rootConfig.getSubConfig("game");
      // CarSelect
      carSelectCfg = game.getSubConfig("car-select").mapVal(cfg => new CarSelectCfg(
          cfg.getBool("wrap-carousel-around"),
          cfg.getFloat("selected-page-items-scale"),
          cfg.getFloat("adjacent-to-selected-page-items-scale"),
          cfg.getFloat("other-pages-items-scale"),
          cfg.getInt("space-between-selected-and-adjacent-pages"),
          cfg.getInt("space-between-other-pages"),
          cfg.getUInt("items-per-page")
        )
      );

      // Rereads the section that the base parsed into general and takes the world unlock duration
      // (a float) and the day-unlocks flag from it.
      generalKids = game.getSubConfig("general-settings").mapVal(cfg => new GeneralGameSettingsKids(
          cfg.getFloat("world-unlock-duration-seconds"), cfg.getBool("day-unlocks")
      ));

      // A second copy of the base constructor's screen parser, used here for the list of screens
      // that show the buy-box button.
      var screensParser = new LORVARELConfig.Parser<ScreensEnum>(obj => LORVARELConfig.stringParser.Invoke(obj).flatMap(ScreenEnum2.getEnumFromScreenName));

      // Arguments map by position: box price, additional car price, world unlock price, then the
      // screens that show the buy-box button.
      coinCurrencySettings = game.getSubConfig("coin-prices").mapVal(cfg => new CoinCurrencySettings(
          cfg.getUInt("lottery-price"), cfg.getUInt("lottery-additional-car-price"),
          cfg.getUInt("unlock-world-coin-price"), cfg.getList("screens-to-show-buy-lottery-box-button", screensParser)
          .ToImmutableArray()
      ));


      // Also reads "coin-prices", so the reward chances and coin rates sit in the same section as
      // the prices. The guaranteed-win list is the second argument, following the constructor
      // signature rather than the field order in LevelFinishRewards.
      levelFinishSettings = game.getSubConfig("coin-prices").mapVal(cfg => new LevelFinishRewards(
          cfg.getFloat("base-car-win-chance"), cfg.getList("guaranteed-car-win-after-x-plays",
            LORVARELConfig.uintParser).ToImmutableArray(),
          cfg.getFloat("coins-per-travelled-meter"), cfg.getFRange("coins-earned-random-range")
      ));
    }

    /// <summary>
    /// Prints carSelectCfg plus the shared rateUs, playButtonPosNew and general values; the kids,
    /// coin and reward settings are not included.
    /// </summary>
    public override string ToString() =>
      "GameConfig[" + $"{nameof(carSelectCfg)}: {carSelectCfg}" + $"{nameof(rateUs)}: {rateUs}" +
      $"{nameof(playButtonPosNew)}: {playButtonPosNew}" + $"{nameof(general)}: {general}" + "]";
  }

  /// <summary>
  /// Adds no settings of its own, so both constructors only forward to GameConfigBase.
  /// </summary>
  public class PonyGameConfig : GameConfigBase {
    public const uint version = 1;

    public PonyGameConfig(IConfig rootConfig) : base(rootConfig) { }
    
    public PonyGameConfig(RateUsData rateUs, PlayButtonPosNew playButtonPosNew, GeneralGameSettings general, InitGameSettings init) : base(rateUs, playButtonPosNew, general, init) {
    }
  }

  /// <summary>
  /// Adds fuel settings, read from the "advanced" section, to the shared ones.
  /// </summary>
  public class AdvancedGameConfig : GameConfigBase {
    public const uint version = 1;
    // Unique advanced settings json fields.
    public readonly AdvancedSettings advancedSettings;

    public AdvancedGameConfig(RateUsData rateUs, PlayButtonPosNew playButtonPosNew, GeneralGameSettings general,
      InitGameSettings init, AdvancedSettings advancedSettings) : base(rateUs, playButtonPosNew, general, init) {
      this.advancedSettings = advancedSettings;
    }


    /// <summary>
    /// The base constructor parses the shared sections first; this then reads only the "advanced"
    /// section.
    /// </summary>
    public AdvancedGameConfig(IConfig rootConfig) : base(rootConfig) {
      var game = rootConfig.getSubConfig("game");

      // The three values map in order to max fuel, fuel wait seconds and free refills; both
      // numbers are read as signed ints.
      advancedSettings = game.getSubConfig("advanced")
        .mapVal(cfg => new AdvancedSettings(cfg.getInt("max-fuel"), cfg.getInt("fuel-wait-seconds"), cfg.getBool("free-refills")));
    }

    /// <summary>
    /// Prints advancedSettings together with the shared rateUs, playButtonPosNew and general
    /// values.
    /// </summary>
    public override string ToString() =>
      "GameConfig[" + $"{nameof(advancedSettings)}: {advancedSettings}" + $"{nameof(rateUs)}: {rateUs}" +
      $"{nameof(playButtonPosNew)}: {playButtonPosNew}" + $"{nameof(general)}: {general}" + "]";
  }

  // Parsing json into c# classes
  public readonly struct CoinCurrencySettings {
    /// <summary>
    /// All prices are unsigned; the defaults are 500 for a box, 1000 for an additional car and 5000
    /// for a world.
    /// </summary>
    public readonly uint lotteryBoxPrice;
    public readonly uint lotteryAdditionalCarPrice;
    public readonly uint worldCoinPrice;
    /// <summary>
    /// Parsed from screens-to-show-buy-lottery-box-button; the default list holds only CarSelect.
    /// </summary>
    public readonly ImmutableArray<ScreensEnum> screensToShowBuyBox;

    public CoinCurrencySettings(uint lotteryBoxPrice, uint lotteryAdditionalCarPrice, uint worldCoinPrice,
      ImmutableArray<ScreensEnum> screensToShowBuyBox) {
      this.lotteryBoxPrice = lotteryBoxPrice;
      this.lotteryAdditionalCarPrice = lotteryAdditionalCarPrice;
      this.worldCoinPrice = worldCoinPrice;
      this.screensToShowBuyBox = screensToShowBuyBox;
    }

    public override string ToString() =>
      $"{nameof(CoinCurrencySettings)}[" + $"{nameof(lotteryBoxPrice)}: {lotteryBoxPrice}, " +
      $"{nameof(lotteryAdditionalCarPrice)}: {lotteryAdditionalCarPrice}, " +
      $"{nameof(worldCoinPrice)}: {worldCoinPrice}, " + $"{nameof(screensToShowBuyBox)}: {screensToShowBuyBox}, " + "]";
  }
  
  /// <summary>
  /// Reward settings that FKRsGameConfig reads from coin-prices. The defaults are a .01 base car
  /// win chance, guaranteed wins at 3, 10, 20 and 35, .1 coins per unit and an FRange built from
  /// -.15 and .1.
  /// </summary>
  public readonly struct LevelFinishRewards {
    public readonly float baseCarWinningChance;
    public readonly float coinsPerUnit;
    public readonly FRange randomBar;
    public readonly ImmutableArray<uint> guaranteedCarWinningAfter;

    /// <summary>
    /// The parameter order (chance, guaranteed list, coins per unit, range) is not the field
    /// declaration order, so positional callers must follow this signature.
    /// </summary>
    public LevelFinishRewards(float baseCarWinningChance, ImmutableArray<uint> guaranteedCarWinningAfter, float coinsPerUnit,
      FRange randomBar) {
      this.baseCarWinningChance = baseCarWinningChance;
      this.guaranteedCarWinningAfter = guaranteedCarWinningAfter;
      this.coinsPerUnit = coinsPerUnit;
      this.randomBar = randomBar;
    }

    public override string ToString() {
      return $"{nameof(LevelFinishRewards)}[" + $"{nameof(baseCarWinningChance)}: {baseCarWinningChance}, " +
             $"{nameof(guaranteedCarWinningAfter)}: {guaranteedCarWinningAfter}, " +
             $"{nameof(coinsPerUnit)}: {coinsPerUnit}, " + $"{nameof(randomBar)}: {randomBar}, " + "]";
    }
  }

  /// <summary>
  /// Wraps a single unsigned world coin price.
  /// </summary>
  public readonly struct WorldBuyScreen {
    public readonly uint worldCoinPrice;

    public WorldBuyScreen(uint worldCoinPrice) {
      this.worldCoinPrice = worldCoinPrice;
    }

    public override string ToString() => $"{nameof(WorldBuyScreen)}[" + $"{nameof(worldCoinPrice)}: {worldCoinPrice}, " + "]";
  }


  // CarSelect
  public readonly struct CarSelectCfg {
    /// <summary>
    /// Filled from the car-select section. The constructor takes these values in a different order
    /// than they are declared here.
    /// </summary>
    public readonly uint ItemsPerPage;
    public readonly int SpaceBetweenSelectedAndAdjacentPages;
    public readonly int SpaceBetweenOtherPages;
    public readonly float SelectedPageItemsScale;
    public readonly float AdjacentToSelectedPageItemsScale;
    public readonly float OtherPagesItemsScale;
    public readonly bool wrapCarouselAround;

    /// <summary>
    /// Parameters run as wrap flag, three scales (selected, adjacent, other pages), two spacings,
    /// then items per page. Traced with the defaults (true, 1.05, .7, .7, 860, 660, 4): the
    /// carousel wraps, shows 4 items per page, scales the selected page by 1.05 and every other
    /// page by .7.
    /// </summary>
    public CarSelectCfg(bool wrapCarouselAround, float selectedPageItemsScale,
      float adjacentToSelectedPageItemsScale, float otherPagesItemsScale,
      int spaceBetweenSelectedAndAdjacentPages, int spaceBetweenOtherPages, uint itemsPerPage) {
      this.wrapCarouselAround = wrapCarouselAround;
      AdjacentToSelectedPageItemsScale = adjacentToSelectedPageItemsScale;
      SelectedPageItemsScale = selectedPageItemsScale;
      SpaceBetweenSelectedAndAdjacentPages = spaceBetweenSelectedAndAdjacentPages;
      ItemsPerPage = itemsPerPage;
      SpaceBetweenOtherPages = spaceBetweenOtherPages;
      OtherPagesItemsScale = otherPagesItemsScale;
    }

    public override string ToString() {
      return $"{nameof(CarSelectCfg)}[" + $"{nameof(ItemsPerPage)}: {ItemsPerPage}, " +
             $"{nameof(SpaceBetweenSelectedAndAdjacentPages)}: {SpaceBetweenSelectedAndAdjacentPages}, " +
             $"{nameof(SpaceBetweenOtherPages)}: {SpaceBetweenOtherPages}, " +
             $"{nameof(SelectedPageItemsScale)}: {SelectedPageItemsScale}, " +
             $"{nameof(AdjacentToSelectedPageItemsScale)}: {AdjacentToSelectedPageItemsScale}, " +
             $"{nameof(OtherPagesItemsScale)}: {OtherPagesItemsScale}, " +
             $"{nameof(wrapCarouselAround)}: {wrapCarouselAround}, " + "]";
    }
  }

  /// <summary>
  /// Fuel values from the advanced section; the defaults are 5 max fuel, a 300 second wait and free
  /// refills off.
  /// </summary>
  public readonly struct AdvancedSettings {
    public readonly int maxFuel;
    public readonly int fuelWaitSecons;
    public readonly bool freeRefills;

    public AdvancedSettings(int maxFuel, int fuelWaitSecons, bool freeRefills) {
      this.maxFuel = maxFuel;
      this.fuelWaitSecons = fuelWaitSecons;
      this.freeRefills = freeRefills;
    }

    public override string ToString() =>
      $"{nameof(AdvancedSettings)}[" + $"{nameof(maxFuel)}: {maxFuel}, " +
      $"{nameof(fuelWaitSecons)}: {fuelWaitSecons}, " + $"{nameof(freeRefills)}: {freeRefills}, " +
      "]";
  }

  // RateUs
  public readonly struct RateUsData {
    /// <summary>
    /// Read from the delay-time key of rate-us; every default config uses 120.
    /// </summary>
    public readonly float delayTime;

    public RateUsData(float delayTime) { this.delayTime = delayTime; }

    public override string ToString() => "RateUs[" + $"{nameof(delayTime)}: {delayTime}, " + "]";
  }

  // PositionConfig
  public readonly struct PlayButtonPosNew {
    /// <summary>
    /// Read from play-button-position; every default config uses .17, .75 and 1.
    /// </summary>
    public readonly float right;
    public readonly float top;
    public readonly float scale;

    public PlayButtonPosNew(float right, float top, float scale) {
      this.right = right;
      this.top = top;
      this.scale = scale;
    }

    public override string ToString() =>
      $"{nameof(PlayButtonPosNew)}[" + $"{nameof(right)}: {right}, " + $"{nameof(top)}: {top}, " +
      $"{nameof(scale)}: {scale}, " + "]";
  }

  // General
  public readonly struct InitGameSettings {
    /// <summary>
    /// Unsigned counts from the init section; the defaults are 1 for the config and 2 for ads.
    /// </summary>
    public readonly uint initLORVARELConfigAtNthLevelLoad;
    public readonly uint initLORVARELAdsAtNthLevelLoad;

    public InitGameSettings(uint initLorvarelConfigAtNthLevelLoad, uint initLorvarelAdsAtNthLevelLoad) {
      this.initLORVARELConfigAtNthLevelLoad = initLorvarelConfigAtNthLevelLoad;
      this.initLORVARELAdsAtNthLevelLoad = initLorvarelAdsAtNthLevelLoad;
    }

    public override string ToString() =>
      $"{nameof(InitGameSettings)}[" + $"{nameof(initLORVARELConfigAtNthLevelLoad)}: {initLORVARELConfigAtNthLevelLoad}, " +
      $"{nameof(initLORVARELAdsAtNthLevelLoad)}: {initLORVARELAdsAtNthLevelLoad}" + "]";
  }

  /// <summary>
  /// Shared by every game config. The defaults turn always-refresh-banner on, show banners on Play,
  /// LevelFinished and CarSelect, show the offerwall on Start and LevelFinished, and turn both
  /// start-screen flags off.
  /// </summary>
  public readonly struct GeneralGameSettings {
    public readonly bool alwaysRefreshBanner;
    public readonly bool startScreenMoreGamesEnabled;
    public readonly bool startScreenRateUsEnabled;
    public readonly ImmutableArray<ScreensEnum> showBannerScreens;
    public readonly ImmutableArray<ScreensEnum> showOfferwallScreens;

    /// <summary>
    /// The two lists sit between the banner flag and the start-screen flags, which matches the
    /// argument order GameConfigBase uses.
    /// </summary>
    public GeneralGameSettings(bool alwaysRefreshBanner, ImmutableArray<ScreensEnum> showBannerScreens,
      ImmutableArray<ScreensEnum> showOfferwallScreens, bool startScreenMoreGamesEnabled,
      bool startScreenRateUsEnabled) {
      this.alwaysRefreshBanner = alwaysRefreshBanner;
      this.showBannerScreens = showBannerScreens;
      this.showOfferwallScreens = showOfferwallScreens;
      this.startScreenMoreGamesEnabled = startScreenMoreGamesEnabled;
      this.startScreenRateUsEnabled = startScreenRateUsEnabled;
    }

    public override string ToString() {
      return $"{nameof(GeneralGameSettings)}[" + $"{nameof(alwaysRefreshBanner)}: {alwaysRefreshBanner}, " +
             $"{nameof(showBannerScreens)}: {showBannerScreens}, " +
             $"{nameof(showOfferwallScreens)}: {showOfferwallScreens}, " +
             $"{nameof(startScreenMoreGamesEnabled)}: {startScreenMoreGamesEnabled}, " +
             $"{nameof(startScreenRateUsEnabled)}: {startScreenRateUsEnabled}, " + "]";
    }
  }

  /// <summary>
  /// Kids-only values from general-settings; the defaults are 90 seconds and day unlocks off.
  /// </summary>
  public readonly struct GeneralGameSettingsKids {
    public readonly float worldUnlockDuration;
    public readonly bool dayUnlocks;

    public GeneralGameSettingsKids(float worldUnlockDuration, bool dayUnlocks) {
      this.worldUnlockDuration = worldUnlockDuration;
      this.dayUnlocks = dayUnlocks;
    }
    public override string ToString() =>
      $"{nameof(GeneralGameSettings)}[" + $"{nameof(worldUnlockDuration)}: {worldUnlockDuration}, " +
      $"{nameof(dayUnlocks)}: {dayUnlocks}, " + "]";
  }

  // Default for versions.
  public class DefaultGameConfigs {
    /// <summary>
    /// Fallback for FKRsGameConfig, built with the positional constructor so no config parsing
    /// happens. Its shared values are the same as those in pony and advanced.
    /// </summary>
    public static readonly FKRsGameConfig fkrs = new FKRsGameConfig(
      new RateUsData(120f),
      new PlayButtonPosNew(
        .17f,
        .75f,
        1f
      ),
      new GeneralGameSettings(
        true,
        new[] {ScreensEnum.Play, ScreensEnum.LevelFinished, ScreensEnum.CarSelect}.ToImmutableArray(),
        new[] {ScreensEnum.Start, ScreensEnum.LevelFinished}.ToImmutableArray(),
        false,
        false
      ),
      new InitGameSettings(1, 2),
      new CarSelectCfg(true, 1.05f, .7f, .7f,860, 660, 4),
      new GeneralGameSettingsKids(
        90f,
        false
      ),
      new CoinCurrencySettings(
        500,
        1000,
        5000,
        new[] {ScreensEnum.CarSelect}.ToImmutableArray()),
      new LevelFinishRewards(.01f,
        new uint[] {3, 10, 20, 35}.ToImmutableArray(),
        .1f,
        new FRange(-.15f, .1f)
      )
    );

    /// <summary>
    /// Pony defaults hold only the shared settings, with the same values as fkrs.
    /// </summary>
    public static readonly PonyGameConfig pony = new PonyGameConfig(
      new RateUsData(120f),
      new PlayButtonPosNew(
        .17f,
        .75f,
        1f
      ),
      new GeneralGameSettings(
        true,
        new[] {ScreensEnum.Play, ScreensEnum.LevelFinished, ScreensEnum.CarSelect}.ToImmutableArray(),
        new[] {ScreensEnum.Start, ScreensEnum.LevelFinished}.ToImmutableArray(),
        false,
        false
      ),
      new InitGameSettings(1, 2)
    );

    /// <summary>
    /// Same shared values as fkrs and pony, plus 5 max fuel, a 300 second fuel wait and free
    /// refills off.
    /// </summary>
    public static readonly AdvancedGameConfig advanced = new AdvancedGameConfig(
      new RateUsData(120f),
      new PlayButtonPosNew(
        .17f,
        .75f,
        1f
      ),
      new GeneralGameSettings(
        true,
        new[] {ScreensEnum.Play, ScreensEnum.LevelFinished, ScreensEnum.CarSelect}.ToImmutableArray(),
        new[] {ScreensEnum.Start, ScreensEnum.LevelFinished}.ToImmutableArray(),
        false,
        false
      ),
      new InitGameSettings(1, 2),
      new AdvancedSettings(5, 300, false)
    );
  }
}
