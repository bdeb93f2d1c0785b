using System;
using DRARITEC.Model;
using UniRx;
using UnityDI;

namespace DRARITEC.DormeNo.Quest
{
    /// <summary>
    /// Leaves the way a LocationExit does; the step is completed before the move, so a saved
    /// quest line does not leave again.
    /// </summary>
    public class ExitFromLocationStepLogic : IQuestStep, IDependent
    {
        private ExitFromLocationStep _data;

        [Dependency]
        public RelocationController RelocationController { get; set; }

        [Dependency]
        public GameModel GameModel { get; set; }

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as ExitFromLocationStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                if (!_data.IsCompleted)
                {
                    _data.IsCompleted = true;
                    RelocationController.GoToLocation(_data.Location, _data.Portal, GameModel.ActiveCharacter.CharacterType);
                }
                obs.OnCompleted();

                return Disposable.Empty;
            });
        }
    }
}
