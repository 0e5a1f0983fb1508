/*
 * Level selection screens. The basic screen starts a level as soon as a level button is clicked.
 * The advanced variant puts an info panel between the click and the start, and adds a fuel refill
 * panel. In the advanced screen, clicking a playable level opens the info panel and remembers that
 * level. The play button then hides the panels and emits the level on levelStart, which overrides
 * the base stream. Refill panel buttons are forwarded as ScreenEventButton events on eventStream.
 * initAdvanced sets the model the Update countdown needs, and it hides the refill panel whenever
 * fuel reaches the maximum.
 */
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.ScreenElements;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens.Forwarded {
  [AdvancedInspector.AdvancedInspector(true)]
  public class LevelSelectScreen : ForwardedScreen {
    #region Inspector serialized
    [UnityEngine.SerializeField] protected LevelSelectPanelBase levelSelectPanel;
    #endregion

    public virtual Observable<LevelId> levelStart => levelSelectPanel.levelButtonClick;
  }

  [AdvancedInspector.AdvancedInspector(true)]
  public class LevelSelectScreenAdvanced : LevelSelectScreen, IAdvancedScreenElement {
    #region Skins & scene elements
    public LevelInfoPanelBinding levelInfoPanel;
    public GasRefillPanelBinding gasRefillPanel;

    public UnityEngine.GameObject refillButton;
    #endregion

    public override Observable<LevelId> levelStart => advancedPlayClick;
    /// <summary>
    /// Subject behind levelStart; it is pushed only from the info panel's play button.
    /// </summary>
    readonly Subject<LevelId> advancedPlayClick = new Subject<LevelId>();

    /// <summary>
    /// Set by showLevelInfoPanel and read when play is clicked.
    /// </summary>
    LevelId selectedLevelId;
    AdvancedGameModel model;

    /// <summary>The refill panel counts down to the next unit of fuel while the tank is not full.</summary>
    void Update() {
      // There is nothing to count until initAdvanced has set the model, and no work is done while
      // the refill panel is hidden.
      if (model == null || !gasRefillPanel.gameObject.activeSelf) return;
      // Clamped at zero, so a refill time already passed shows as 0 rather than a negative value.
      var seconds = UnityEngine.Mathf.Max(0, (float) model.timeTillRefill().TotalSeconds);
      // The countdown text is blank once fuel is at its maximum.
      gasRefillPanel.timeUntilRefill.text =
        model.currentFuel.value < model.maxFuel ? LevelFinishedScreenAdvanced.timeFormat(seconds, false) : "";
    }

    protected override void init() {
      hidePanels();
      levelInfoPanel.playButton.uiClick().subscribe(_ => {
        hidePanels();
        advancedPlayClick.push(selectedLevelId);
      });

      levelSelectPanel.levelButtonClick.subscribe(levelId => {
        // Clicks on levels the world does not allow to be played are ignored.
        if (world.canPlayLevel(levelId)) {
          showLevelInfoPanel(levelId);
        }
      });
      levelInfoPanel.closeButton.uiClick().subscribe(_ => hidePanels());

      gasRefillPanel.closeButton.uiClick().subscribe(_ => hidePanels());
      gasRefillPanel.freeRefill.uiClick().subscribe(_ => eventStream.push(
        new ScreenEventButton(ScreenEventButton.ButtonType.RefillFree))
      );
      gasRefillPanel.buyRefill.uiClick().subscribe(_ => eventStream.push(
        new ScreenEventButton(ScreenEventButton.ButtonType.RefillBuy))
      );
      gasRefillPanel.watchVideo.uiClick().subscribe(_ => eventStream.push(
        new ScreenEventButton(ScreenEventButton.ButtonType.RefillWatchAd))
      );

      refillButton.uiClick().subscribe(_ => showRefillPanel());
    }

    protected override void OnEnable() {
      base.OnEnable();
      // Panels left open when the screen was disabled are closed when it is shown again.
      hidePanels();
    }

    public override bool handleBack() {
      // Back first closes any open panel and consumes the press. Only with no panel open does it
      // return false.
      if (levelInfoPanel.gameObject.activeSelf || gasRefillPanel.gameObject.activeSelf) {
        hidePanels();
        return true;
      }
      else return false;
    }

    void hidePanels() {
      levelInfoPanel.gameObject.SetActive(false);
      hideRefillPanel();
    }

    public void showLevelInfoPanel(LevelId levelId) {
      // Opening either panel hides the other first, so at most one panel is visible.
      hidePanels();
      selectedLevelId = levelId;
      levelInfoPanel.gameObject.SetActive(true);
      levelInfoPanel.setLevel(levelId, world);
    }

    public void showRefillPanel() {
      hidePanels();
      gasRefillPanel.gameObject.SetActive(true);
    }

    public void hideRefillPanel() {
      gasRefillPanel.gameObject.SetActive(false);
    }

    public void initAdvanced(AdvancedGameModel model) {
      this.model = model;
      gasRefillPanel.freeRefillEnabled(model.freeRefills);
      model.currentFuel.subscribe(fuel => {
        if (fuel >= model.maxFuel) {
          hideRefillPanel();
        }
      });
    }
  }
}
