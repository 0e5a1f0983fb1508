/*
 * Scales the object each frame by a sine of game time around its Awake scale; setTimeShift offsets
 * the phase so copies pulse out of step.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>Pulses the object's scale around its starting scale while enabled.</summary>
  public class SinusoidScale : MonoBehaviour {
    [SerializeField] float amplitude = .1f, period = 1;
    float timeShift;
    Vector3 baseScale;

    void Awake() { baseScale = transform.localScale; }

    public void setTimeShift(float shift) { timeShift = shift; }

    void Update() {
      // With amplitude .1 and period 1, scale swings between 0.9 and 1.1 times base, peaking when
      // Time.time + timeShift is 0.25.
      transform.localScale = baseScale * (1 + amplitude * Mathf.Sin((Time.time + timeShift) * 2 * Mathf.PI / period));
    }
  }
}
