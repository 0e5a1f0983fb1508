/*
 * Reports each button click to the analytics client as a Button/Click event labelled with the
 * button's name.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init {
  public class Analytics {
    public readonly IGAClient client;
    
    public Analytics(IGAClient client) {
      this.client = client;
    }

    public void buttonEvent(string buttonName) {
      client.Event(new GAEvent("Button", "Click", buttonName));
    }
  }
}
