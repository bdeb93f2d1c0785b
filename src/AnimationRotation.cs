/*
 * Rotates a component's transform between its starting local angles and those angles plus a set
 * offset, tweening over half a second with DOTween. Play(bool) picks the target, then calls the
 * callback-based Play with the stored callback.
 */
using DG.Tweening;
using System;
using UnityEngine;
using DRARITEC.Zalravio.Animation;

public class AnimationRotation : MonoBehaviour, IEffect
{
    [SerializeField]
    private Component _component;
    [SerializeField]
    private Vector3 _deltaRotation;

    private Vector3 _beginRotation;
    private Vector3 _endRotation;
    private Vector3 _currentTween;

    Action _callback;

    private void Start()
    {
        _beginRotation = _component.transform.localEulerAngles;
        _endRotation = _component.transform.localEulerAngles + _deltaRotation;
        // Until Play(bool) runs, Play(Action) rotates toward the end angles.
        _currentTween = _endRotation;
    }

    public void SetCallback(Action callback)
    {
        _callback = callback;
    }

    public void Play(bool isOpen)
    {
        _currentTween = isOpen ? _endRotation : _beginRotation;
        Play(_callback);
    }

    public void Play(Action onAnimationEnd)
    {
        _component.transform.DOLocalRotate(_currentTween, 0.5f, RotateMode.Fast).OnComplete(() => { if (onAnimationEnd != null) onAnimationEnd(); });
    }
}
