/*
 * Shows the end-of-level result screen. It turns the restart, next and home button clicks into
 * screen events, and on each refresh fills in the stars, achievement checkmarks, times and level
 * labels from the result data. Newly earned stars and the new-record badge animate one after
 * another, spaced by a shared counter, starDelay, which refresh resets and doStarStuff advances.
 * For a won level, animationsDone runs once those delays have passed; otherwise it runs at once.
 */
namespace Assets.Code.Screens.Forwarded {
  using Assets.Code.Currency;
  using Assets.Code.Models;
  using Assets.Code.Screens.Bindings;
  using Assets.Code.Screens.Events;
  using com.beltelor.LORVARELLib.Concurrent;
  using com.beltelor.LORVARELLib.Functional;
  using com.beltelor.LORVARELLib.Reactive;
  using DG.Tweening;
  using UnityEngine;
  using UnityEngine.UI;

  public class LevelFinishedScreenAdvanced : LevelFinishedScreenBase {
    [SerializeField] StarWithParticlesBinding star1;
    [SerializeField] StarWithParticlesBinding star2;
    [SerializeField] StarWithParticlesBinding star3;
    [SerializeField] StarWithParticlesBinding specialStar;
    [SerializeField] AchievementInfoEndLevelBinding achievement1;
    [SerializeField] AchievementInfoEndLevelBinding achievement2;
    [SerializeField] AchievementInfoEndLevelBinding achievement3;
    [SerializeField] Text timeText;
    [SerializeField] Text bestTime;
    [SerializeField] Text levelLabel;
    [SerializeField] Text levelFailed;
    [SerializeField] Image newRecord;

    private const float DELAY_BETWEEN_STARS = .4f;
    private const float DELAY_AFTER_LAST_STAR = 1.5f;
    private const float NEW_RECORD_DELAY = 1f;
    public IObservable<Unit> menuClick;

    /// <summary>
    /// Number of animation slots used so far; each newly earned star and the new-record badge take
    /// one slot, DELAY_BETWEEN_STARS apart.
    /// </summary>
    int starDelay;
    Sequence newRecordTween;

    protected override void init() {
      restart.onClick.join(restart2.onClick).subscribe(_ =>
        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.Restart)));
      next.onClick.subscribe(_ =>
        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.NextLevel)));
      home.onClick.join(home2.onClick).subscribe(_ =>
        eventStream.push(new ScreenEventButton(ScreenEventButton.ButtonType.Home)));
      // Merges the same two home-button streams that already push the Home event above.
      menuClick = home.onClick.join(home2.onClick);

      achievement3.text.text = "Perfect Run";

      // Built once, paused and never auto-killed, so each refresh can replay it with Restart; the
      // scale from 5 to 1 and the fade-in both start at time 0.
      newRecordTween = DOTween.Sequence().Pause().SetAutoKill(false);
      newRecordTween.AppendCallback(() => newRecord.gameObject.SetActive(true));
      newRecordTween.Insert(0, newRecord.transform.DOScale(1, DELAY_BETWEEN_STARS).SetEase(Ease.InQuint)
        .ChangeStartValue(Vector3.one * 5));
      newRecordTween.Insert(0, newRecord.DOFade(1, DELAY_BETWEEN_STARS).SetEase(Ease.Linear)
        .ChangeStartValue(new Color(0, 0, 0, 0)));
    }

    public override void refresh(
      LevelId levelId, LevelCompletedData data,
      Option<AdvancedLevelResult> advancedResult, Option<GlobalCurrency> currencyManager
    ) {
      base.refresh(levelId, data, advancedResult, currencyManager);

      advancedResult.each(ar => {
        // Starting at 1 makes the first new star wait one full DELAY_BETWEEN_STARS.
        starDelay = 1;
        doStarStuff(ar.star1, star1);
        doStarStuff(ar.star2, star2);
        doStarStuff(ar.star3, star3);
        doStarStuff(ar.specialStar, specialStar);

        var achievements = world.binding.getAchievements(levelId);
        achievement1.text.text = achievements.achievement1.description();
        achievement2.text.text = achievements.achievement2.description();

        setCheckmarks(achievement1, ar.star2);
        setCheckmarks(achievement2, ar.star3);
        setCheckmarks(achievement3, ar.specialStar);
        achievement1.setIconAchievement(achievements.achievement1.type);
        achievement2.setIconAchievement(achievements.achievement2.type);
        achievement3.setIconPerfect();

        timeText.text = timeFormat(data.time, true);
        bestTime.text = "BEST " + timeFormat(world.bestTime(levelId), true);

        // Hidden here and shown again only by the sequence's callback, so a badge from an earlier
        // refresh is cleared.
        newRecord.gameObject.SetActive(false);
        if (ar.newRecord) {
          // Example: two new stars move starDelay from 1 to 3, so the badge starts after 3 × 0.4 +
          // 1 = 2.2 s and starDelay becomes 4.
          ASync.WithDelay(starDelay * DELAY_BETWEEN_STARS + NEW_RECORD_DELAY,
            () => newRecordTween.Restart());
          starDelay++;
        }
      });

      var level = (LevelNumber) levelId;
      levelLabel.text = $"Level {level.value}";
      levelFailed.text = $"Level {level.value} Failed";

      // Continuing the example, animationsDone fires after 4 × 0.4 + 1.5 = 3.1 s; without advanced
      // results starDelay keeps the value it last had.
      if (data.won) {
        ASync.WithDelay(starDelay * DELAY_BETWEEN_STARS + DELAY_AFTER_LAST_STAR, animationsDone);
      }
      else {
        animationsDone();
      }
    }

    static void setCheckmarks(AchievementInfoEndLevelBinding view, AdvancedLevelResult.StarState starState) {
      // Any state other than GOT_NOW or GOT_BEFORE hides both checkmarks.
      view.checkActive.SetActive(starState == AdvancedLevelResult.StarState.GOT_NOW);
      view.checkGotPreviously.SetActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);
    }

    public static string timeFormat(float floatTime, bool milliseconds) {
      // Rounds to tenths of a second: 83.46 becomes 835, giving "1:23.5", or "1:23" without the
      // fraction.
      int cents = Mathf.RoundToInt(floatTime * 10f);
      var ms = milliseconds ? $".{cents % 10:D1}" : "";
      return $"{cents / 10 / 60}:{cents / 10 % 60:D2}{ms}";
    }

    void doStarStuff(AdvancedLevelResult.StarState starState, StarWithParticlesBinding star) {
      // Stars earned before show at once; a new star starts hidden and animates in the current
      // slot, and the post-increment hands the next slot to the following star.
      star.setActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);
      if (starState == AdvancedLevelResult.StarState.GOT_NOW) {
        ASync.WithDelay(starDelay++ * DELAY_BETWEEN_STARS, star.animate);
      }
    }
  }
}
