/*
 * Builds one button per level from a hidden template and pushes the zero-based id of the clicked
 * level. Every button's look is redrawn from the world whenever a level completion or any level
 * result is announced.
 */
using System.Collections.Generic;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.ScreenElements {
  /// <summary>A button per level of the world; locked levels show their lock.</summary>
  public class LevelSelectPanelBase : MonoBehaviour, IScreenElement {
    [SerializeField] LevelButton levelButton;

    readonly Subject<LevelId> _levelButtonClick = new Subject<LevelId>();
    public Observable<LevelId> levelButtonClick => _levelButtonClick;

    readonly List<LevelButton> buttons = new List<LevelButton>();

    public void init(WorldModel world) {
      levelButton.gameObject.SetActive(false);
      // A world with zero levels gets no buttons.
      for (var i = 0; i < world.binding.numberOfLevels; i++) {
        // Declared inside the loop, so each click handler keeps its own id. The name uses the
        // one-based number, so LevelId 0 becomes "level 1".
        var levelId = new LevelId(i);
        var button = levelButton.clone(parent: levelButton.transform.parent);
        button.name = $"level {i + 1}";
        button.gameObject.SetActive(true);
        button.uiClick().subscribe(_ => _levelButtonClick.push(levelId));
        buttons.Add(button);
      }
      Act<Unit> refresh = _ => {
        for (var i = 0; i < buttons.Count; i++) buttons[i].setWorld(world, new LevelId(i));
      };
      world.levelsCompleted.subscribe(_ => refresh(F.unit));
      // A level's stars are saved after its completion count, and announced then.
      world.anyLevelCompletedObs.subscribe(refresh);
    }
  }
}
