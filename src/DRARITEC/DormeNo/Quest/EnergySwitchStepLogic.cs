/*
 * Runs a one-shot step that adds plus or minus one to the active character's energy through
 * Energy.Add, then completes at once. Energy.Add clamps the amount and may put the character to
 * sleep or wake it.
 */
using System;
using DRARITEC.Model;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    public class EnergySwitchStepLogic : IQuestStep, IDependent
    {
        private EnergySwitchStep _data;

        [Dependency]
        public GameModel GameModel { get; set; }

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as EnergySwitchStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                // The IsCompleted guard keeps a reloaded quest line from changing the energy
                // again.
                if (!_data.IsCompleted)
                {
                    // Energy runs from 0 to 1, so a whole unit fills or empties it.
                    GameModel.ActiveCharacter.Energy.Add(_data.IsOn ? 1f : -1f);
                    _data.IsCompleted = true;
                }
                obs.OnCompleted();

                return Disposable.Empty;
            });
        }
    }
}
