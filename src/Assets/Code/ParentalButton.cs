/*
 * Numbered button that shows its number and emits it on each click. The number is read at click
 * time, so init may run after Awake.
 */
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code {
   public class ParentalButton : MonoBehaviour {
      [SerializeField]
      Text label = null;
      int number;

      public IObservable<int> onClick;
      
      public void Awake() {
         onClick = gameObject.uiClick().map(_ => number);
      }
      
      public void init(int number) {
         label.text = number.ToString();
         this.number = number;
      }
   }
}
