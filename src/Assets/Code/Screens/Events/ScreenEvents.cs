/*
 * Defines events that screens emit. The only concrete kind here carries which button was pressed,
 * and its ToString prints that button's name in brackets.
 */
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;


namespace Assets.Code.Screens.Events {
  public abstract class ScreenEvent { }

  public class ScreenEventButton : ScreenEvent {
    public enum ButtonType {
      Restart,
      Home,
      NextLevel,
      Back,
      CarSelect,
      RefillFree,
      RefillBuy,
      RefillWatchAd,

      BuyBox,
      DoubleBack,
      BackBuyBox,

      NotEnoughCoins
    };

    public readonly ButtonType button;

    public ScreenEventButton(ButtonType button) { this.button = button; }

    public override string ToString() => $"[ScreenEventButton: {button}]";
  }
}
