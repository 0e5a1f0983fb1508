using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>A particle effect whose copies are reused: each emit plays a free copy at the given place.</summary>
  public class PooledParticles : MonoBehaviour {
    readonly List<ParticleSystem> pool = new List<ParticleSystem>();

    public void emit(Vector3 position, Quaternion rotation) {
      var particles = pool.Find(p => p && !p.isPlaying);
      if (!particles) {
        var original = GetComponent<ParticleSystem>();
        particles = ((GameObject) Instantiate(original.gameObject, position, rotation)).GetComponent<ParticleSystem>();
        pool.Add(particles);
      }
      particles.transform.position = position;
      particles.transform.rotation = rotation;
      particles.Play();
    }
  }
}
