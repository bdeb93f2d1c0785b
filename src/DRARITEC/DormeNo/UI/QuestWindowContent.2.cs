/*
 * Shows a localized quest text and plays a matching MasterAudio sound, exposing playback as an
 * observable. Init resolves the Text and the sound name from a localization key. PlaySound starts
 * the sound on subscription, and the sound's finished event completes the stored observer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DarkTonic.MasterAudio;
using UniRx;
using UnityUi.Localization;
using DRARITEC.UI;

namespace DRARITEC.DormeNo.UI
{
    public class QuestWindowContent : MonoBehaviour
    {
        #region Fields
        private NpcWindow _container;

        private string _questSound;
        private int _playedCounter = 0;

        private Text _textField;
        private PlaySoundResult _playSoundResult;

        private bool _isPlaying;
        private IObserver<Unit> _observer;
        
        #endregion

        #region Methods

        public void Init(string locKey)
        {
            var text = gameObject.GetComponent<Text>();
            // Prefers a Text on this object, otherwise the first one found among its children.
            _textField = text == null ? gameObject.GetComponentInChildren<Text>() : text;
            
            if (locKey.IsNullOrEmpty() && GetComponentInChildren<UiTextLocalizer>() != null)
            {
                // An empty key falls back to the key of a child UiTextLocalizer, trimmed.
                locKey = GetComponentInChildren<UiTextLocalizer>().Key.Trim();
            }

            _textField.text = Localization.Get(locKey);
            // The sound name is itself localized under "SND_" plus the text key, e.g. "SND_Q1" for
            // key "Q1".
            _questSound = Localization.Get(string.Format("SND_{0}", locKey));
        }

        public IObservable<Unit> PlaySound()
        {
            // The body runs on each subscription. Only the latest observer is kept, so a
            // subscription made while the sound plays replaces the earlier one and is the one
            // completed when it ends.
            return Observable.Create<Unit>(obs =>
            {
                _observer = obs;
                if (!_isPlaying)
                {
                    if (_questSound != null)
                    {
                        _isPlaying = true;
                        _playSoundResult = MasterAudio.PlaySound(_questSound);
                        if (_playSoundResult != null)
                        {
                            _playSoundResult.ActingVariation.SoundFinished += OnSoundFinished;
                        }
                        else
                        {
                            _isPlaying = false;
                            // If MasterAudio returns no result, the observer completes at once
                            // instead of waiting for a finished event.
                            obs.OnCompleted();
                        }
                    }
                    _playedCounter++;
                }
                // Disposing the subscription neither stops the sound nor detaches the handler.
                return Disposable.Empty;
            });
        }

        private void OnDestroy()
        {
            if (_playSoundResult != null)
            {
                _playSoundResult.ActingVariation.SoundFinished -= OnSoundFinished;
            }
        }

        private void OnSoundFinished()
        {
            _observer.OnCompleted();
            // The handler is removed after each playback, so the next PlaySound subscribes it
            // again on the new result.
            _playSoundResult.ActingVariation.SoundFinished -= OnSoundFinished;

            _isPlaying = false;
        }

        #endregion
    }
}
