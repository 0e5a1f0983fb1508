/*
 * Holds Inspector-assigned references for a winnings box view, including click targets, coin text,
 * a won-car button, closed and open box images, DOTween animations, particle effects and a
 * spinner; it contains no logic.
 */
using com.beltelor.LORVARELLib.Components;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  public class WinningsBox : MonoBehaviour {
    public UIClickForwarder box, doubleCoins;
    public Text coinAmountText;
    public CarButtonWon carButton;
    public Image boxClosed, boxOpenCoins;
    public DOTweenAnimation boxPopAnimation, doubleUpAnimation, doubleAdAnimation;
    public ParticleSystem openingFlash, openingFlashBang, glitter;
    public Transform spinner;
  }
}
