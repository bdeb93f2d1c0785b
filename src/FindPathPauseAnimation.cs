/*
 * A FadeAnimation override that fades this object's CanvasGroup fully in or out over 0.6 s, then
 * runs the callback.
 */
using DRARITEC.UI;
using DG.Tweening;
using System;
using UnityEngine;

public class FindPathPauseAnimation : FadeAnimation
{
    private CanvasGroup _faderCanvasGroup;

    /// <summary>
    /// The CanvasGroup is cached here, so it must sit on the same object.
    /// </summary>
    private void Awake()
    {
        _faderCanvasGroup = GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// The alpha is forced to its start value first, so each call runs the whole fade from 0 to 1
    /// or from 1 to 0. base.Fade is still called with the same callback.
    /// </summary>
    public override void Fade(bool fade, Action onComplete)
    {
        base.Fade(fade, onComplete);

        if (fade)
        {
            _faderCanvasGroup.alpha = 0;

            var fadeIn = _faderCanvasGroup.DOFade(1, 0.6f);

            DOTween.Sequence().Join(fadeIn).Play().OnComplete(() => 
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
        else
        {
            _faderCanvasGroup.alpha = 1;

            var fadeOut = _faderCanvasGroup.DOFade(0, 0.6f);

            DOTween.Sequence().Join(fadeOut).Play().OnComplete(() => 
            {
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }
}
