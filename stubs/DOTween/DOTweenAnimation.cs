// Stands in for DOTween Pro's DOTweenAnimation: a tween of its own object set up in the Inspector, made on Awake.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public enum DOTweenAnimationType { Scale, Move, LocalMove, Fade }

  public class DOTweenAnimation : MonoBehaviour {
    public DOTweenAnimationType animationType;
    public float duration = 1;
    public Ease easeType;
    // The end scale or position; endValueFloat is the end alpha of a fade.
    public Vector3 endValueV3 = Vector3.one;
    public float endValueFloat;
    public bool isFrom, autoPlay;
    [NonSerialized] public Tween tween;

    void Awake() { CreateTween(); }

    void OnDestroy() { tween?.kill(); }

    public void CreateTween() {
      tween?.kill();
      Tweener t;
      switch (animationType) {
        case DOTweenAnimationType.Move: t = transform.DOMove(endValueV3, duration); break;
        case DOTweenAnimationType.LocalMove: t = transform.DOLocalMove(endValueV3, duration); break;
        case DOTweenAnimationType.Fade: t = GetComponent<Image>().DOFade(endValueFloat, duration); break;
        default: t = transform.DOScale(endValueV3, duration); break;
      }
      tween = t.SetEase(easeType).SetAutoKill(false);
      if (isFrom) t.From();
      if (!autoPlay) t.Pause();
    }

    public void DOPlay() { tween?.Play(); }

    public void DOPause() { tween?.Pause(); }

    public void DORewind() { tween?.rewind(); }

    public void DOPlayBackwards() {
      if (tween == null || tween.killed) return;
      tween.backwards = tween.playing = true;
    }

    /// <summary>
    /// This stub ignores fromHere and always restarts from the tween's start; in DOTween Pro, true
    /// first re-evaluates the start and end values from the object's current position.
    /// </summary>
    public void DORestart(bool fromHere = false) { tween?.Restart(); }

    public void DOGoto(float time, bool andPlay = false) {
      if (tween == null) return;
      tween.goTo(time);
      tween.playing = andPlay && !tween.killed;
    }
  }
}
