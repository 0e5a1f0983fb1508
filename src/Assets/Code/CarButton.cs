/*
 * Shows a car on a button: `setCar` puts the car's icon into the image and leaves `carName`
 * unchanged, and `setCarScale` scales the image evenly.
 */
using Assets.Code.Models;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code {
  /// <summary>A button showing a car's picture and name.</summary>
  public class CarButton : MonoBehaviour {
    public Image carImage;
    public Text carName;

    public void setCar(CarSprites car) {
      carImage.sprite = car.icon;
    }

    public void setCarScale(float scale) {
      carImage.transform.localScale = Vector3.one * scale;
    }
  }
}
