/*
 * Extension methods that map a Sound enum value onto the MasterAudio sound group named like the
 * enum member. Every method returns early for Sound.None. The PlayAfterStop variants consult
 * IsPlaying first, and the Stop variants do nothing when no MasterAudio instance exists.
 */
using System.Linq;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace DRARITEC.Audio
{
    public static class SoundExtensions
    {
        public static void Play(this Sound sound)
        {
            if (sound == Sound.None)
            {
                return;
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sound.ToString());
        }

        public static void PlayWithDelay(this Sound sound, float delay)
        {
            if (sound == Sound.None)
            {
                return;
            }
            // The 1f and null fill the arguments before the delay, so only the delay differs from
            // Play.
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sound.ToString(), 1f, null, delay);
        }

        public static void Play(this Sound sound, Transform transform)
        {
            if (sound == Sound.None)
            {
                return;
            }
            // The sound follows the given transform in 3D space.
            DarkTonic.MasterAudio.MasterAudio.PlaySound3DFollowTransformAndForget(sound.ToString(), transform);
        }

        public static void PlayAfterStop(this Sound sound)
        {
            if (sound == Sound.None)
            {
                return;
            }
            // Skips playback while any variation of the group is playing.
            if (IsPlaying(sound))
            {
                return;
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sound.ToString());
        }

        public static void PlayAfterStopWithDelay(this Sound sound, float delay)
        {
            if (sound == Sound.None)
            {
                return;
            }
            if (IsPlaying(sound))
            {
                return;
            }
            DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget(sound.ToString(), 1f, null, delay);
        }

        public static void Stop(this Sound sound)
        {
            if (sound == Sound.None)
            {
                return;
            }
            // SafeInstance is null when no MasterAudio exists, and stopping is then a no-op.
            if (DarkTonic.MasterAudio.MasterAudio.SafeInstance == null)
            {
                return;
            }
            DarkTonic.MasterAudio.MasterAudio.StopAllOfSound(sound.ToString());
        }

        public static void Stop(this Sound sound, Transform transform)
        {
            if (sound == Sound.None)
            {
                return;
            }
            if (DarkTonic.MasterAudio.MasterAudio.SafeInstance == null)
            {
                return;
            }
            // Stops only the instances of the group that follow this transform, unlike the
            // parameterless Stop.
            DarkTonic.MasterAudio.MasterAudio.StopSoundGroupOfTransform(transform, sound.ToString());
        }

        public static bool IsLoop(this Sound sound)
        {
            if (sound == Sound.None)
            {
                return false;
            }
            // True if at least one variation of the group is set to loop.
            return DarkTonic.MasterAudio.MasterAudio.GrabGroup(sound.ToString(), true).groupVariations.Any(v => v.AudioLoops);
        }

        public static bool IsPlaying(this Sound sound)
        {
            if (sound == Sound.None)
            {
                return false;
            }

            // Checks all variations of the group, whichever transform they play on.
            return DarkTonic.MasterAudio.MasterAudio.GrabGroup(sound.ToString(), true).groupVariations.Any(v => v.IsPlaying);
        }
    }
}
