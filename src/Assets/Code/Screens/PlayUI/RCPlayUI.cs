/*
 * Adds a timed turbo button to the standard play UI. init snapshots the car's speed parameters and
 * subscribes to turbo clicks. A click after the cooldown has run out applies the serialized turbo
 * parameters and turns on the car's turbo particles if its sprites carry them. After turboDuration
 * seconds it restores the snapshot and turns the particles off. Update counts the cooldown down
 * each frame and fills the turbo image as it recovers, so init must run with the car before the
 * button does anything.
 */
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {

public class RCPlayUI : StandardPlayUI, IMB_Update {
  [SerializeField] UIClickForwarder turbo;
  [SerializeField] CarSpeedParameters turboParameters;
  /** In seconds */
  [SerializeField] float turboDuration;
  /** In seconds */
  [SerializeField] float turboCooldown;
  [SerializeField] Image turboImage;

  [Serializable]
  public class CarSpeedParameters {
    [SerializeField] float maxSpeed;
    [SerializeField] float wheelSpeed;
    [SerializeField] float wheelForce;
    [SerializeField] float forceRight;
    [SerializeField] float rotationForce;
    [SerializeField] Vector2 relativeForce;

    /// <summary>
    /// Copies the car's six speed values so apply can later write them back unchanged.
    /// </summary>
    public CarSpeedParameters(Car car) {
      maxSpeed = car.maxSpeed;
      wheelSpeed = car.wheelSpeed;
      wheelForce = car.wheelForce;
      forceRight = car.forceRight;
      rotationForce = car.rotationForce;
      relativeForce = car.relativeForce;
    }

    public void apply(Car car) {
      car.maxSpeed = maxSpeed;
      car.wheelSpeed = wheelSpeed;
      car.wheelForce = wheelForce;
      car.forceRight = forceRight;
      car.rotationForce = rotationForce;
      car.relativeForce = relativeForce;
    }
  }

  public void init(Car car) {
    // Taken once here, so any change made to the car's speed values after init is overwritten when
    // a turbo ends.
    var initialParameters = new CarSpeedParameters(car);
    var rcParticlesOpt = F.opt(car.carSprites.GetComponent<RCTurboParticles>());
    turbo.onClick.subscribe(_ => {
      // The cooldown restarts from the click itself, so clicks within turboCooldown seconds are
      // ignored.
      if (cooldownLeft <= 0) {
        cooldownLeft = turboCooldown;

        turboParameters.apply(car);
        foreach (var rcParticles in rcParticlesOpt) rcParticles.setEmission(true);
        ASync.WithDelay(turboDuration, this, () => {
          initialParameters.apply(car);
          foreach (var rcParticles in rcParticlesOpt) rcParticles.setEmission(false);
        });
      }
    });
  }

  /// <summary>
  /// Starts at 0, so the first click fires at once, and it may drift below zero since only &lt;= 0
  /// is checked.
  /// </summary>
  float cooldownLeft;

  public void Update() {
    cooldownLeft -= Time.deltaTime;
    // With turboCooldown 10, a cooldownLeft of 10 gives fill 0, 5 gives 0.5, and anything at or
    // below 0 gives 1.
    turboImage.fillAmount = Mathf.InverseLerp(turboCooldown, 0, cooldownLeft);
  }
}

}
