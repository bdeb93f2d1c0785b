/*
 * Reads and writes the music and sound mute flags kept by MasterAudio's PersistentAudioSettings,
 * turning them into on/off booleans. Each setter stores the inverse of the value it receives.
 */
using DarkTonic.MasterAudio;

namespace DRARITEC.Audio
{
    public class AudioSettings // класс, чтобы не пользоваться обвертками мастерАудио
    {
        public bool IsMusicOn()
        {
            bool? PersistSettings = PersistentAudioSettings.MusicMuted;

            // An unset flag counts as on, so only an explicit true mute turns it off.
            return !PersistSettings.HasValue || PersistSettings.Value == false;
        }

        public bool IsSoundOn()
        {
            bool? PersistSettings = PersistentAudioSettings.MixerMuted;

            return !PersistSettings.HasValue || PersistSettings.Value == false;
        }

        // изменение эффеката через мастерАудио (привилегированный)
        public void ChangeMusicSettings(bool enabled)
        {
            PersistentAudioSettings.MusicMuted = !enabled;
        }

        public void ChangeSoundSetting(bool enabled)
        {
            PersistentAudioSettings.MixerMuted = !enabled;
        }
    }
}
