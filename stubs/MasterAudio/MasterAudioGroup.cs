// Stand-in for a Master Audio sound group (DarkTonic.MasterAudio): its variations, bus and volume.
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    public class MasterAudioGroup : MonoBehaviour
    {
        public List<SoundGroupVariation> groupVariations = new List<SoundGroupVariation>();
        public string busName;
        public float groupMasterVolume = 1f;

        /// <summary>The variations are the SoundGroupVariation children; a group without any gets one.</summary>
        internal void FillVariations()
        {
            if (groupVariations.Count > 0) return;
            groupVariations.AddRange(GetComponentsInChildren<SoundGroupVariation>(true));
            if (groupVariations.Count > 0) return;
            var child = new GameObject(name);
            child.transform.SetParent(transform);
            groupVariations.Add(child.AddComponent<SoundGroupVariation>());
        }

        /// <summary>Stops the playing variations (only those following the transform, when given).</summary>
        internal void Stop(Transform follow)
        {
            FillVariations();
            foreach (var variation in groupVariations.ToArray())
            {
                if (follow == null || variation.FollowTransform == follow) variation.Stop();
            }
        }
    }
}
