/*
 * Opens an age question window on Android and iOS when this network starts, with one button per
 * configured option, and sends the chosen option to analytics. A stored player flag marks the
 * question as settled once an answer or "never" is picked. "Not now" leaves the flag unset, so the
 * question returns after a timeout or at the next start.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>
  /// Asks the player's age when it starts (forced), until an answer or "never" is chosen; "not now"
  /// asks again after its timeout or in the next session. Choices go to analytics.
  /// </summary>
  public class AgeQuestionAdNet : AdNetworkProviderHelpers {
    /// <summary>Set by the main scene; without it the network does not start.</summary>
    public static Option<AgeQuestionBinding> prefab = F.none<AgeQuestionBinding>();

    /// <summary>
    /// Persists across sessions; once it is true the window never opens again.
    /// </summary>
    static readonly PrefVal<bool> done = PrefVal.player.boolean("AgeQuestionAdNet_done", false, true);

    public static readonly AdNetworkProvider.IFactory factory = new AdNetworkProvider.Factory<Unit>(
      AdNetwork.AgeQuestion, new[] {RuntimePlatform.Android, RuntimePlatform.IPhonePlayer},
      initData => prefab.map(p => {
        // When the flag is set no window opens, but createData still runs, so the network counts
        // as started either way.
        if (!done.value) ask(p, initData.cfg.ageQuestion, initData.analytics);
        return createData(F.unit);
      })
    );

    static void ask(AgeQuestionBinding prefab, AgeQuestionCfg cfg, IGAClient analytics) {
      var window = Object.Instantiate(prefab);
      // Keeps the window alive across scene loads; only a button click destroys it.
      Object.DontDestroyOnLoad(window.gameObject);
      window.question.text = cfg.questionText;
      window.disclaimer.text = cfg.disclaimerText;
      // The option in the prefab is a template: it stays hidden and is cloned under its own parent
      // once per configured option.
      window.option.gameObject.SetActive(false);
      foreach (var opt in cfg.options) {
        var button = Object.Instantiate(window.option);
        button.transform.SetParent(window.option.transform.parent, false);
        button.gameObject.SetActive(true);
        button.GetComponentsInChildren<Text>(true)[0].text = opt.text;
        button.onClick.subscribe(_ => {
          // The window is destroyed before the choice is handled, so a timed re-ask builds a fresh
          // one.
          Object.Destroy(window.gameObject);
          opt.type.fold(
            notNow => {
              // Only a seconds timeout schedules a new ask; NextSession schedules nothing and
              // relies on the flag staying false.
              foreach (var seconds in notNow.timeout.rightValue) ASync.WithDelay(seconds, () => ask(prefab, cfg, analytics));
              if (notNow.allowSubmit) analytics.Event(new GAEvent("age-question", "not-now"));
              return F.unit;
            },
            never => chosen(analytics, "never", null),
            answer => chosen(analytics, "answer", answer.value)
          );
        });
      }
    }

    static Unit chosen(IGAClient analytics, string action, string label) {
      done.value = true;
      analytics.Event(new GAEvent("age-question", action, label));
      return F.unit;
    }
  }
}
