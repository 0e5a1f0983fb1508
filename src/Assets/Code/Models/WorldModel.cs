/*
 * Holds one world's progress and unlock state and persists it in player prefs keyed by the
 * binding's prefix or level labels. The stored values are levels completed, per-level play counts,
 * best times and, in advanced worlds, achievement bits. The constructor keeps only car skins of
 * the binding's type, adds models for the binding's missing cars, hooks the world's purchase to
 * unlock it, and derives the timed unlock and total stars. levelCompleted updates analytics, the
 * best time and achievements, then pushes anyLevelCompletedObs, which recounts totalStars. Timed
 * unlocks compare tempUnlockTime against Unity's Time.time, so a stored end date is converted into
 * seconds from now.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Specialized;
using System.Linq;
using Assets.Code.Init;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Math = System.Math;

namespace Assets.Code.Models {
  public class WorldModel {
    public readonly WorldBinding binding;
    public readonly ImmutableArray<CarsSkinModel> carsSkinModels;
    public readonly RxRef<int> levelsCompleted;
    readonly PrefVal<bool> permanentlyUnlocked;
    readonly PrefVal<DateTime> unlockedEndDate;
    public readonly IPrefStoredPurchase purchaseInfo;

    /// <summary>
    /// One pref per level, indexed by LevelId value and filled in the constructor.
    /// </summary>
    readonly IList<PrefVal<int>> timesPlayed = new List<PrefVal<int>>();
    readonly IList<PrefVal<float>> bestTimes = new List<PrefVal<float>>();
    public readonly Subject<Unit> anyLevelCompletedObs = new Subject<Unit>();

    /// <summary>
    /// Stays empty unless isAdvanced, so it is only indexed behind that check.
    /// </summary>
    readonly IList<PrefVal<int>> achievements = new List<PrefVal<int>>();
    public readonly bool isAdvanced;
    public bool isUnlocked { get; private set; }
    /// <summary>
    /// True while the deadline, measured in Time.time seconds, has not yet passed.
    /// </summary>
    public bool isUnlockedTimed => tempUnlockTime >= Time.time;
    public double tempUnlockTime { get; private set; }
    public readonly RxRef<int> totalStars = new RxRef<int>(0);

    public readonly IOnLevelLoad[] onLoadCallbacks;

    public readonly IGAClient analytics;

    public WorldModel(
      IPrefStoredPurchaseProvider iab, WorldBinding binding, 
      ImmutableArray<CarsSkinModel> cModels, IGAClient analytics
    ) {
      this.analytics = analytics;
      
      binding.init();
      carsSkinModels = cModels;
      // removes cars skins unrelated to current world/theme
      carsSkinModels = carsSkinModels.RemoveAll(c => c.type != binding.type);
      // grab all cars we could have from this world
      foreach (var carSprite in binding.cars) {
        // if it exists in current models take that model
        if (carsSkinModels.Any(c => c.prefab == carSprite)) continue;
        // otherwise create a new one
        var carSkinModel = CarsSkinModel.a(iab, carSprite);
        carsSkinModels = carsSkinModels.Add(carSkinModel);
        // Only the newly created models are unlocked here. Models passed in keep their own state.
        carSkinModel.unlockTemporary();
      }

      this.onLoadCallbacks = binding.GetComponents<IOnLevelLoad>();
      this.binding = binding;
      this.isAdvanced = binding.advancedMode;
      // Each key joins a tag with the world prefix or level label, so every world and level stores
      // its own values.
      levelsCompleted = PrefVal.player.integer("completed|" + binding.prefix, 0).toRxRef();
      permanentlyUnlocked = PrefVal.player.boolean("permanent|" + binding.prefix, false);
      // The year-2000 default is in the past, so refreshTimed yields a negative offset that leaves
      // the deadline unchanged.
      unlockedEndDate = PrefVal.player.dateTime("time|" + binding.prefix, new DateTime(2000,1,1));
      for (var i=0; i<binding.numberOfLevels; i++) {
        var label = getLevelLabel(new LevelId(i));
        timesPlayed.Add(PrefVal.player.integer("times|" + label, 0));
        // -1 means the level has no best time yet. levelCompleted checks for a negative value.
        bestTimes.Add(PrefVal.player.flt("best-time|" + label, -1));
        if (isAdvanced)
          achievements.Add(PrefVal.player.integer("achievments|" + label, 0));
      }
      isUnlocked = false;
      purchaseInfo = iab.getPurchase(binding.iapData.skuForPlatform(Application.platform));
      // A true value, including a purchase made later, sets isUnlocked for this session only.
      // Nothing is written to prefs here.
      purchaseInfo.purchased.subscribe(purchased => {
        if (purchased) unlockTemporary();
      });
      if (permanentlyUnlocked.read)
        unlockTemporary();
      refreshTimed();
      refreshStars();
      // Recounts totalStars after every levelCompleted call.
      anyLevelCompletedObs.subscribe(_ => refreshStars());
      }

      static int one(bool val) { return val ? 1 : 0; }

      /// <summary>
      /// Adds one star per completed level and one per earned achievement bit. For example, a
      /// completed level with two achievements adds 3.
      /// </summary>
      void refreshStars() {
        var count = 0;
        for (var i = 0; i < binding.numberOfLevels; i++) {
          count += this.getCompletedAchievements(new LevelId(i)).mapVal(
            t => one(t._1) + one(t._2) + one(t._3) + one(t._4)
          );
        }
        totalStars.value = count;
      }

      public void unlockTemporary() {
        isUnlocked = true;
      }

      public void unlockPermanently() {
        permanentlyUnlocked.write(true);
        unlockTemporary();
      }

      public void levelStarted(LevelId level) {
        // The play count feeds the times-till-first-completion event in levelCompleted.
        timesPlayed[level.value].writeFn(a => a + 1);
        if (this.isAdvanced) {
          var achievements = this.binding.getAchievements(level);
          if (Log.isDebug) Log.rdebug($"Achievements for level {level}: {achievements}");
        }
      }

      /// <summary>
      /// Returns None for non-advanced worlds. Otherwise returns the star states for completion and
      /// the three achievements, plus whether a new best time was set.
      /// </summary>
      public Option<AdvancedLevelResult> levelCompleted(LevelNumber levelNumber, LevelCompletedData data) {
        // Only a won level number beyond the stored count counts as a first completion, so replays
        // and lost runs skip these events.
        if (data.won && levelNumber.value > levelsCompleted.value) {
          analytics.Event(new GAEvent(
            "Level-v2", "Completed first time", getLevelLabel(levelNumber)
          ));
          analytics.Event(new GAEvent(
            "Level-v2 Times till first completion", 
            getLevelLabel(levelNumber), 
            timesPlayed[levelNumber.value - 1].read.ToString()
          ));
          // Holds the highest won level number, which canPlayLevel and getCompletedAchievements
          // compare against.
          levelsCompleted.value = levelNumber.value;
          
          // Event for recording average FPS of game.
          var averageFPSFloor = (int)data.averageFPS;
          // Integer division followed by multiplication rounds down to a multiple of 5. For
          // example, 57.8 FPS becomes 57, then 55, and is logged as 55-60.
          averageFPSFloor /= 5;
          averageFPSFloor *= 5;
          analytics.Event(new GAEvent(
            "Average FPS",
            getLevelLabel(levelNumber),
            $"{averageFPSFloor}-{averageFPSFloor+5}"
          ));
        }

        var levelId = (LevelId) levelNumber;

        var bestTimeVal = bestTimes[levelId.value];
        var newBestTime = false;
        // A negative stored time means none is recorded, so any win sets it. Otherwise only a
        // strictly faster time replaces it.
        if (data.won && (bestTimeVal.read < 0 || data.time < bestTimeVal.read)) {
          bestTimeVal.write(data.time);
          newBestTime = true;
        }

        var advRes = F.none<AdvancedLevelResult>();
        if (isAdvanced) {
          var achievementVal = achievements[levelId.value];
          var levelAchievements = binding.getAchievements(levelId);
          // The three achievements are packed into one int. BitVector32 indexed with masks 1, 2
          // and 4 reads bits 0, 1 and 2.
          var achievementVec = new BitVector32(achievementVal.read);
          bool 
            a1Old = achievementVec[1],
            a2Old = achievementVec[2],
            a3Old = achievementVec[4];
          // The first two achievements need a win. The third comes straight from the run's
          // perfectRun flag.
          bool
            a1New = data.won && data.checkAchievement(levelAchievements.achievement1),
            a2New = data.won && data.checkAchievement(levelAchievements.achievement2),
            a3New = data.advanced.get.perfectRun;
          // Bits are OR-ed, so an earned achievement is never cleared by a worse run.
          achievementVec[1] = a1Old || a1New;
          achievementVec[2] = a2Old || a2New;
          achievementVec[4] = a3Old || a3New;
          achievementVal.write(achievementVec.Data);
          // The completion star is checked against levelsCompleted after the update above, so a
          // first win already counts as completed here.
          advRes = new AdvancedLevelResult(
            AdvancedLevelResult.calcStarState(levelNumber.value <= levelsCompleted.value, data.won),
            AdvancedLevelResult.calcStarState(a1Old, a1New),
            AdvancedLevelResult.calcStarState(a2Old, a2New),
            AdvancedLevelResult.calcStarState(a3Old, a3New),
            newBestTime
          ).some();
        }    
        // Pushed on every call, won or lost, which triggers refreshStars.
        anyLevelCompletedObs.push(F.unit);

        return advRes;
      }

      public Tpl<bool, bool, bool, bool> getCompletedAchievements(LevelId levelId) {
        // A level index counts as completed when levelsCompleted exceeds it. For example, index 2
        // needs at least 3.
        var completed = levelId.value + 1 <= levelsCompleted.value;
        var a1 = false;
        var a2 = false;
        var a3 = false;
        if (isAdvanced) {
          var achievement = achievements[levelId.value];
          var vec = new BitVector32(achievement.read);
          a1 = vec[1];
          a2 = vec[2];
          a3 = vec[4];
        }

        return F.t(completed, a1, a2, a3);
      }

      public bool canPlayLevel(LevelId levelId) {
        // Index n is playable once n levels are completed. With the default of 0, only index 0 is
        // playable.
        return levelId.value <= levelsCompleted.value;
      }

      public string getLevelLabel(LevelNumber levelNumber) {
        return binding.getLevelLabel(levelNumber);
      }

      public ImmutableArray<CarsSkinModel> getSortedCarsSkinModels() {
        // Unlocked skins come first because false sorts before true. OrderBy is stable, so each
        // group keeps its original order.
        return carsSkinModels.OrderBy(c => !c.isUnlocked.value).ToImmutableArray();
      }

      public void unlockTimed(double seconds) {
        // Only ever extends the deadline. For example, at Time.time 100 with 50 seconds, a
        // deadline of 120 becomes 150, while one of 200 stays.
        tempUnlockTime = Math.Max(tempUnlockTime, Time.time + seconds);
      }

      /// <summary>
      /// Stores the later of the saved date and the given date, then converts it into a Time.time
      /// deadline.
      /// </summary>
      public void unlockTimed(DateTime date) {
        var oldDate = unlockedEndDate.read;
        if (oldDate < date) unlockedEndDate.write(date);
        refreshTimed();
      }

      void refreshTimed() {
        // Seconds from now until the stored end date. A past date gives a negative value, which
        // cannot lower the deadline.
        unlockTimed(unlockedEndDate.read.Subtract(DateTime.Now).TotalSeconds);
      }

      public bool isCarUnlocked(CarSprites car) {
        // Cars without a CarUnlockCondition need 0 stars, so they count as unlocked.
        return this.totalStars.value >= carRequiredStars(car);
      }

      public int carRequiredStars(CarSprites car) {
        var unlockCondition = car.GetComponent<CarUnlockCondition>();
        if (unlockCondition) return unlockCondition.starCount;
        return 0;
      }

      public float bestTime(LevelId levelId) {
        // Returns -1 when the level has no recorded time.
        return bestTimes[levelId.value].read;
      }
    }
}
