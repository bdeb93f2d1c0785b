/*
 * Plays a Sound at this transform whenever the component is enabled and stops it on this transform
 * when disabled.
 */
using UnityEngine;


namespace DRARITEC.Audio {
    public class SoundBetweenEnableAndDisable : MonoBehaviour {

        [SerializeField] private Sound _sound = Sound.None;

        public void OnEnable()
        {
            _sound.Play(transform);
        }

        public void OnDisable()
        {
            _sound.Stop(transform);
        }
    }
}
