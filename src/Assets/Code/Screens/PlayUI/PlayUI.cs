/*
 * Base for play-screen UIs: subclasses supply car input each fixed update, and back handling and
 * level completion default to doing nothing.
 */
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {

public abstract class PlayUI : MonoBehaviour {
  public abstract PlayScreen.CarInput fixedUpdateControls();

  public virtual bool handleBack() { return false; }

  public virtual void completedLevel(float totalTime) {}
}

}
