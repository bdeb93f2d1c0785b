// Stand-in for the Master Audio sound device (DarkTonic.MasterAudio): plays nothing but logs each sound group it
// starts and each fade; keeps its sound groups, buses and volumes, and ends each played sound after its length
// (see SoundGroupVariation). While the sound mute flag is on (PersistentAudioSettings.MixerMuted), sounds run silent and unlogged.
// The host makes the groups: one child GameObject per group name under the MasterAudio object, each with a
// MasterAudioGroup (optionally busName, and SoundGroupVariation children; one is made when there is none).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class PlaySoundResult
    {
        public bool SoundPlayed { get; set; }
        public SoundGroupVariation ActingVariation { get; set; }
    }

    public class MasterAudio : MonoBehaviour
    {
        private static MasterAudio _instance;
        private readonly Dictionary<string, float> _busVolumes = new Dictionary<string, float>();
        private readonly VolumeFades _fades = new VolumeFades();

        /// <summary>The MasterAudio in the scene, or null.</summary>
        public static MasterAudio SafeInstance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<MasterAudio>();
                return _instance;
            }
        }

        /// <summary>The group names after Master Audio's two leading choices ("[Type In]", "[None]").</summary>
        public List<string> GroupNames
        {
            get
            {
                var names = new List<string> { "[Type In]", "[None]" };
                names.AddRange(Groups().Select(g => g.name).OrderBy(n => n));
                return names;
            }
        }

        private IEnumerable<MasterAudioGroup> Groups() => GetComponentsInChildren<MasterAudioGroup>(true);

        /// <summary>The group of that name, or null (logged when logIfMissing).</summary>
        public static MasterAudioGroup GrabGroup(string sType, bool logIfMissing = true)
        {
            var ma = SafeInstance;
            var group = ma == null ? null : ma.Groups().FirstOrDefault(g => g.name == sType);
            if (group == null)
            {
                if (logIfMissing) Debug.LogError("Could not grab Sound Group '" + sType + "' because it does not exist in this scene.");
                return null;
            }
            group.FillVariations();
            return group;
        }

        /// <summary>Null when the group does not exist; otherwise the variation that plays it.</summary>
        public static PlaySoundResult PlaySound(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0,
            string variationName = null, bool isChaining = false, bool isSingleSubscribedPlay = false)
        {
            // volumePercentage, pitch, isChaining and isSingleSubscribedPlay are ignored here,
            // whereas Master Audio applies the volume and pitch to the variation it plays.
            return Play(sType, delaySoundTime, variationName, null);
        }

        public static bool PlaySoundAndForget(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0,
            string variationName = null)
        {
            // Volume and pitch are ignored here too, and in the 3D variant below.
            return Played(Play(sType, delaySoundTime, variationName, null));
        }

        public static bool PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1,
            float? pitch = null, float delaySoundTime = 0, string variationName = null)
        {
            return Played(Play(sType, delaySoundTime, variationName, sourceTrans));
        }

        private static bool Played(PlaySoundResult result) => result != null && result.SoundPlayed;

        private static PlaySoundResult Play(string sType, float delay, string variationName, Transform follow)
        {
            var group = GrabGroup(sType, false);
            if (group == null) return null;
            var variations = variationName == null ? group.groupVariations : group.groupVariations.Where(v => v.name == variationName).ToList();
            // Picks the first idle variation, or else the first one even if it is playing, whereas
            // Master Audio picks by the group's random or top-to-bottom mode.
            var variation = variations.FirstOrDefault(v => !v.IsPlaying) ?? variations.FirstOrDefault();
            if (variation == null) return new PlaySoundResult();
            variation.Play(delay, follow);
            if (PersistentAudioSettings.MixerMuted != true) Debug.Log("[MasterAudio stand-in] plays " + sType);
            return new PlaySoundResult { SoundPlayed = true, ActingVariation = variation };
        }

        public static void StopAllOfSound(string sType)
        {
            var group = GrabGroup(sType, false);
            if (group != null) group.Stop(null);
        }

        public static void StopSoundGroupOfTransform(Transform trans, string sType)
        {
            var group = GrabGroup(sType, false);
            if (group != null) group.Stop(trans);
        }

        public static void StopBus(string busName)
        {
            foreach (var group in BusGroups(busName)) group.Stop(null);
        }

        public static void StopEverything()
        {
            var ma = SafeInstance;
            if (ma == null) return;
            foreach (var group in ma.Groups()) group.Stop(null);
        }

        public static void SetGroupVolume(string sType, float volumeLevel)
        {
            var group = GrabGroup(sType);
            if (group == null) return;
            SafeInstance._fades.Cancel(group);
            group.groupMasterVolume = volumeLevel;
        }

        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime, Action completionCallback = null,
            bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            var group = GrabGroup(sType);
            if (group == null) return;
            Faded("group " + sType, newVolume, fadeTime);
            var start = group.groupMasterVolume;
            SafeInstance._fades.Start(group, () => group.groupMasterVolume, v => group.groupMasterVolume = v, newVolume, fadeTime, () =>
            {
                if (willStopAfterFade) group.Stop(null);
                if (willResetVolumeAfterFade) group.groupMasterVolume = start;
                completionCallback?.Invoke();
            });
        }

        public static void FadeBusToVolume(string busName, float newVolume, float fadeTime, Action completionCallback = null,
            bool willStopAfterFade = false, bool willResetVolumeAfterFade = false)
        {
            var ma = SafeInstance;
            if (ma == null) return;
            Faded("bus " + busName, newVolume, fadeTime);
            var start = ma.BusVolume(busName);
            ma._fades.Start("bus " + busName, () => ma.BusVolume(busName), v => ma._busVolumes[busName] = v, newVolume, fadeTime, () =>
            {
                if (willStopAfterFade) StopBus(busName);
                if (willResetVolumeAfterFade) ma._busVolumes[busName] = start;
                completionCallback?.Invoke();
            });
        }

        internal static void Faded(string what, float volume, float time) =>
            Debug.Log("[MasterAudio stand-in] fades " + what + " to " + volume + " in " + time + " s");

        private float BusVolume(string busName) => _busVolumes.TryGetValue(busName, out var v) ? v : 1f;

        private static IEnumerable<MasterAudioGroup> BusGroups(string busName)
        {
            var ma = SafeInstance;
            return ma == null ? Enumerable.Empty<MasterAudioGroup>() : ma.Groups().Where(g => g.busName == busName).ToList();
        }

        private void Update() => _fades.Tick();
    }
}
