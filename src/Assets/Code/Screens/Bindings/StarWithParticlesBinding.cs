/*
 * Drives a star in one of two ways. It can animate in with particles and a delayed sound, or be
 * set straight to a shown or initial pose without playing.
 */
using Assets.Code.Sounds;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.Bindings
{
	public class StarWithParticlesBinding : MonoBehaviour, IMB_OnEnable
	{
		public DOTweenAnimation animation;
		public ParticleSystem particles;
		public SoundInfo soundEffect;
		public float soundEffectDelay;

		public void animate()
		{
			animation.DORestart(false);
			animation.DOPlay();
			particles.Play();
			ASync.WithDelay(soundEffectDelay, () => {
				if (soundEffect) soundEffect.play();
			});
		}

		public void setActive(bool active)
		{
			animation.DOPause();

			if (active)
				animation.DOGoto(1, false);
			else
				animation.DORewind();
		}

		public void OnEnable()
		{
			// Removes particles left from an earlier play whenever the star is enabled again.
			particles.Clear();
		}
	}
}
