/*
 * Plays the find-path screen fader. Fading in raises the canvas group opacity while a mask grows
 * from nothing to double size, and fading out lowers the opacity with the mask already at double
 * size. Both branches call onComplete, when given, after their tweens end.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class FindPathFaderAnimation : FadeAnimation
{
    [SerializeField]
    private GameObject _mask;
    
    private CanvasGroup _faderCanvasGroup;
    private RectTransform _maskTransform;

    /// <summary>
    /// Caches the canvas group and mask transform that Fade uses, so Awake must run before the
    /// first Fade.
    /// </summary>
    private void Awake()
    {
        _faderCanvasGroup = GetComponent<CanvasGroup>();
        _maskTransform = _mask.GetComponent<RectTransform>();
    }

    public override void Fade(bool fade, Action onComplete)
    {
        base.Fade(fade, onComplete);

        if (fade)
        {
            _faderCanvasGroup.alpha = 0f;
            _mask.SetActive(true);
            _mask.transform.localScale = new Vector3(0f, 0f, 0f);

            // Joined tweens start together: opacity reaches 1 after 0.6 s while the mask keeps
            // scaling to 2 until 1.3 s, when the sequence completes.
            Tweener canvasGroup = _faderCanvasGroup.DOFade(1, 0.6f);
            Tweener mask = _maskTransform.DOScale(new Vector3(2, 2, 2), 1.3f);
            
            Sequence overlay = DOTween.Sequence();
            overlay.Join(canvasGroup)
                .Join(mask)
                .Play()
                .OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
        }
        else
        {
            // Starts from the fully covered state, so a fade-out works without a preceding
            // fade-in; it completes after 1.5 s.
            _mask.SetActive(true);
            _faderCanvasGroup.alpha = 1f;
            _mask.transform.localScale = new Vector3(2, 2, 2);
            Tweener canvasGroup = _faderCanvasGroup.DOFade(0f, 1.5f);

            Sequence overlay = DOTween.Sequence();
            overlay.Join(canvasGroup)
                .Play()
                .OnComplete(() =>
                {
                    if (onComplete != null)
                    {
                        onComplete();
                    }
                });
        }
    }
}
