/*
 * Switches a group of particle systems' emission on or off together, caching their emission
 * modules in Awake and starting disabled.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
public class RCTurboParticles : MonoBehaviour, IMB_Awake {
  [SerializeField] ParticleSystem[] particles;
  ParticleSystem.EmissionModule[] emissions;

  public void Awake() {
    emissions = particles.map(p => p.emission);
    setEmission(false);
  }

  public void setEmission(bool enabled) {
    for (var i = 0; i < emissions.Length; i++) {
      // Unity's EmissionModule forwards to its particle system, so setting the stored copy still
      // changes emission.
      emissions[i].enabled = enabled;
    }
  }
}

}
