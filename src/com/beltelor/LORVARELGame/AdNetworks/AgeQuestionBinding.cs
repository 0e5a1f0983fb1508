using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELGame.AdNetworks {
  /// <summary>The age question's window: its texts, and the option button copied once per option.</summary>
  public class AgeQuestionBinding : MonoBehaviour {
    public Text question, disclaimer;
    /// <summary>Its first Text shows the option.</summary>
    public UIClickForwarder option;
  }
}
