/*
 * Declares Unity components that hold only Inspector-assigned references: the coin buying dialog
 * and its buttons, the surprise box purchase view, and the coin transfer effect. None of them has
 * methods, so the views do nothing until other code reads and wires these fields.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  public class BuyCoinsButton : MonoBehaviour {
    public UIClickForwarder button;
    public Text amount, freeAmount, price;
  }

  public class BuyCoinsDialogBinding : MonoBehaviour {
    public UIClickForwarder closeButton;
    public List<BuyCoinsButton> buyCoinsButtons;
  }

  public class BuySupriseBoxBinding : MonoBehaviour {
    public UIClickForwarder buyBoxButton, closeButton;
    public GameObject boxGameObject, delayStuff;
    public ParticleSystem glitterParticleSystem;
    public Text boxPriceText;
  }

  public class CoinTransferBinding : MonoBehaviour {
    public Text amount;
    public RectTransform spinningShine;
    public GameObject coinPrefab;
  }
}
