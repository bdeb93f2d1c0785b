/*
 * Runs a one-shot step that plays the data's Sound, marks the step completed and completes the
 * observable at once.
 */
using System;
using DRARITEC.Audio;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    public class PlaySoundStepLogic : IQuestStep, IDependent
    {
        private PlaySoundStep _data;

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as PlaySoundStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                // A step already completed, such as after loading saved progress, completes
                // without playing the sound again.
                if (!_data.IsCompleted)
                {
                    _data.Sound.Play();
                    _data.IsCompleted = true;
                }
                obs.OnCompleted();

                return Disposable.Empty;
            });
        }
    }
}
