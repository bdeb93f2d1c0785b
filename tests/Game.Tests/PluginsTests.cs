/*
 * Runs game code against replacement plug-ins and checks timing and state. SimpleAnimation's
 * private fields are set by reflection, then the clock is advanced past its delay and duration; a
 * sound is played and polled against elapsed time; audio mute choices are checked across an engine
 * reset.
 */
using DarkTonic.MasterAudio;
using DRARITEC.Audio;
using DRARITEC.DormeNo.Minigames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>src jobs that run through the plug-in replacements (DOTween, Master Audio).</summary>
    public class PluginsTests
    {
        [Fact]
        public void SimpleAnimationMovesAlongItsPathAfterTheDelayAndRaisesMoveCompleted()
        {
            Engine.Start();
            var first = new GameObject("p1");
            first.transform.position = new Vector3(2, 0, 0);
            var second = new GameObject("p2");
            second.transform.position = new Vector3(2, 4, 0);
            var animation = new GameObject("hand").AddComponent<SimpleAnimation>();
            Host.Make.Set(animation, "_movePath", new[] { first, second });
            Host.Make.Set(animation, "_moveDuration", 1f);
            Host.Make.Set(animation, "_moveOnStartDelay", 0.5f);
            Host.Make.Set(animation, "_scaleOnStartDelay", -1f);
            var completed = 0;
            animation.MoveCompleted += () => completed++;

            // At 0.4 seconds the 0.5-second start delay has not passed, so the object stays at the
            // origin.
            EngineHost.RunSeconds(0.4f);
            Assert.Equal(Vector3.zero, animation.transform.position);

            EngineHost.RunSeconds(0.5f);
            Assert.NotEqual(Vector3.zero, animation.transform.position);
            Assert.Equal(0, completed);

            // Total 1.6 seconds, past the 0.5 delay plus the 1-second move, so the move has
            // finished once at the last path point.
            EngineHost.RunSeconds(0.7f);
            Assert.Equal(1, completed);
            Assert.Equal(new Vector3(2, 4, 0), animation.transform.position);
        }

        [Fact]
        public void APlayedSoundPlaysForItsLengthAndAMissingGroupPlaysNothing()
        {
            Engine.Start();
            // Only Tap is registered, which is why Close below returns null.
            Engine.Sounds("Tap");

            Sound.Tap.Play();
            Assert.True(Sound.Tap.IsPlaying());
            EngineHost.RunSeconds(0.5f);
            Assert.True(Sound.Tap.IsPlaying());
            // The clip is still playing at 0.5 seconds but has stopped by 1.1 seconds.
            EngineHost.RunSeconds(0.6f);
            Assert.False(Sound.Tap.IsPlaying());

            Assert.Null(MasterAudio.PlaySound(Sound.Close.ToString()));
        }

        [Fact]
        public void AudioSettingsKeepTheMuteChoicesAcrossARestart()
        {
            Engine.Start();
            var settings = new AudioSettings();
            Assert.True(settings.IsMusicOn());
            Assert.True(settings.IsSoundOn());

            settings.ChangeMusicSettings(false);
            // The prefs are flushed before the reset so the choice can outlive the restart.
            PlayerPrefs.Save();
            EngineHost.Reset();

            Assert.False(settings.IsMusicOn());
            Assert.True(settings.IsSoundOn());
        }
    }
}
