// Replacement for DOTween's entry points (DOTween, DOVirtual) and its updater: a hidden DontDestroyOnLoad
// component that advances every running tween in each engine Update.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence() => DOTweenComponent.Add(new Sequence());

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            return DOTweenComponent.Add(new ValueTweener<Vector3>(setter, getter, setter, endValue, duration, Vector3.Lerp));
        }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            return DOTweenComponent.Add(new ValueTweener<float>(setter, () => startValue, setter, endValue, duration, Mathf.Lerp));
        }
    }

    public static class DOVirtual
    {
        /// <summary>Tweens a value that only goes to the callback.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return DOTween.To(v => onVirtualUpdate(v), from, to, duration);
        }
    }

    /// <summary>Runs the top-level tweens; created on the first tween, again after the old one was destroyed.</summary>
    public sealed class DOTweenComponent : MonoBehaviour
    {
        private static DOTweenComponent _instance;
        private readonly List<Tween> _tweens = new List<Tween>();

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_instance == null)
            {
                var go = new GameObject("[DOTween]");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<DOTweenComponent>();
            }
            _instance._tweens.Add(tween);
            return tween;
        }

        /// <summary>Kills the running tweens of a target; returns how many.</summary>
        internal static int Kill(object target, bool complete)
        {
            if (_instance == null) return 0;
            var killed = 0;
            foreach (var tween in _instance._tweens.ToArray())
            {
                if (!tween.Active || tween.Parent != null || !ReferenceEquals(tween.Target, target)) continue;
                tween.Kill(complete);
                killed++;
            }
            return killed;
        }

        private void Update()
        {
            foreach (var tween in _tweens.ToArray())
            {
                if (!tween.Active || tween.Parent != null) continue;
                try
                {
                    if (tween.TargetGone)
                    {
                        tween.Kill(false);
                        continue;
                    }
                    tween.Tick(tween.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                    if (tween.IsComplete) tween.Kill(false);
                }
                catch (Exception e)
                {
                    // As DOTween's safe mode: a tween that fails is killed, the others run on.
                    Debug.LogException(e);
                    tween.Kill(false);
                }
            }
            _tweens.RemoveAll(t => !t.Active || t.Parent != null);
        }
    }
}
