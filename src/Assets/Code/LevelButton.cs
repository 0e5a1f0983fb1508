/*
 * A level-select button. Awake turns UI clicks into a stream of this button's level id. setLevelId
 * shows the number. setWorld applies the world's style and sprites, and it shows either the label
 * or the lock depending on whether the level can be played.
 */
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  public class LevelButton : MonoBehaviour, IMB_Awake {
    [SerializeField] protected Text label;
    [SerializeField] protected Image lockImage;
    [SerializeField] protected Image background;
    
    public IObservable<LevelId> onClick;
    private LevelId levelId;
    
    public void Awake() {
      // The lambda reads the field on each click, so clicks emit the id set most recently, even
      // when it is set after Awake.
      onClick = gameObject.uiClick().map(_ => levelId);
    }

    public void setLevelId(LevelId levelId) {
      this.levelId = levelId;
      // Ids start at 0, so id 0 is labelled "1".
      label.text = (levelId.value + 1).ToString();
    }

    public virtual void setWorld(WorldModel world, LevelId levelId) {
      setLevelId(levelId);
      world.binding.levelNumberStyle.applyStyle(label);
      background.sprite = world.binding.levelButtonImage;
      // A dedicated level-select lock icon wins over the generic one when it is assigned.
      lockImage.sprite = world.binding.lockIconLevelSelect ? world.binding.lockIconLevelSelect : world.binding.lockIcon;

      var isActive = world.canPlayLevel( levelId );
      label.gameObject.SetActive(isActive);
      lockImage.gameObject.SetActive(!isActive);
      F.opt(gameObject.GetComponent<UIDownScale>()).each(c => c.enabled = isActive);
      F.opt(gameObject.GetComponent<SinusoidScale>()).each(c => {
        c.enabled = isActive;
        // Staggers the scaling by position; e.g. id 5 gives (1/4 + 1/6) * -0.3 = -0.125, with
        // integer division in both terms.
        c.setTimeShift(((levelId.value % 4) / 4.0f + (levelId.value / 4) / 6.0f) * -0.3f);
      });
      background.color = isActive ? Color.white : Color.white.withAlpha(0.5859375f);
    }
  }
}
