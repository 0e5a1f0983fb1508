/*
 * Plays a banner effect that runAnimations restarts from a tween sequence built once in Start.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings
{
	public class BackflipEffectBinding : MonoBehaviour, IMB_Start
	{
		public DOTweenAnimation iconAnim;
		public Image textImage;
		private Tween textTween;


		public void Start()
		{
			disableItems();

			// The sequence is created paused and with auto-kill off, so it survives completion and
			// can be restarted on each runAnimations call. Over the first 0.4 s the text scales
			// from 2.5 to 1 and fades in from transparent. The icon starts at 0.4 s, and both are
			// hidden at 2.5 s.
			textTween =
				DOTween.Sequence().SetAutoKill(false).Pause()
				.AppendCallback(() => textImage.gameObject.SetActive(true))
				.Insert(0, textImage.transform.DOScale(1f, 0.4f).SetEase(Ease.InQuint).ChangeStartValue(Vector3.one * 2.5f))
				.Insert(0, textImage.DOFade(1f, 0.4f).SetEase(Ease.Linear).ChangeStartValue(new Color(0, 0, 0, 0)))
				.InsertCallback(0.4f, () =>
				{
					iconAnim.gameObject.SetActive(true);
					iconAnim.tween.Restart(true);
				})
				.InsertCallback(2.5f, disableItems);
		}

		private void disableItems()
		{
			iconAnim.gameObject.SetActive(false);
			textImage.gameObject.SetActive(false);
		}

		public void runAnimations()
		{
			textTween.Restart(true);
		}
	}
}
