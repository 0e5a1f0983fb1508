using Assets.Code.Models;

namespace Assets.Code {
  /// <summary>The car won in the winnings box: its picture and name.</summary>
  public class CarButtonWon : CarButton {
    public void setModel(CarsSkinModel model) {
      setCar(model.prefab);
      carName.text = model.prefab.iapData.defaultLanguageListing.title;
    }
  }
}
