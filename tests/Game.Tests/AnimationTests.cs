/*
 * Checks that TweenAlpha holds an Image opaque through its delay, then fades it to zero, calls its
 * OnComplete callback once and disables itself.
 */
using DRARITEC.Zalravio.Animation;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class AnimationTests
    {
        [Fact]
        public void TweenAlphaFadesTheImageAfterItsDelayAndCallsBack()
        {
            Engine.Start();
            var go = new GameObject("fader", typeof(RectTransform));
            var image = go.AddComponent<Image>();
            var tween = go.AddComponent<TweenAlpha>();
            Host.Make.Set(tween, "_tweenDelay", 1f);
            Host.Make.Set(tween, "_tweenTime", 0.5f);
            int completed = 0;
            tween.OnComplete(() => completed++);
            EngineHost.RunFrames(1);

            tween.Play();
            // With a 1 s delay and a 0.5 s fade, 0.9 s falls inside the delay, and 0.9 + 0.7 = 1.6
            // s falls past the 1.5 s end.
            EngineHost.RunSeconds(0.9f);
            Assert.Equal(1f, image.color.a);

            EngineHost.RunSeconds(0.7f);
            Assert.Equal(0f, image.color.a);
            Assert.Equal(1, completed);
            Assert.False(tween.enabled);
        }
    }
}
