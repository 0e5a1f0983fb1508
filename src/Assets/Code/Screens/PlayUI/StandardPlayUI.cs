using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  /// <summary>
  /// Gas and brake pedals: gas drives forward and tilts the car back, brake reverses and tilts it
  /// forward.
  /// </summary>
  public class StandardPlayUI : PlayUI {
    [SerializeField] PedalButton gas, brake;

    public override PlayScreen.CarInput fixedUpdateControls() {
      var tilt = (gas.pressed ? 1 : 0) - (brake.pressed ? 1 : 0);
      return new PlayScreen.CarInput(gas.pressed, brake.pressed, tilt);
    }
  }
}
