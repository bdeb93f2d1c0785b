/*
 * Quest step that closes a named window through the UI controller. It does this once, then marks
 * itself completed. A completed step finishes at once without touching the UI.
 */
using System;
using DRARITEC.UI;
using Newtonsoft.Json;
using UniRx;
using UnityDI;


namespace DRARITEC.DormeNo.Quest
{
    public class CloseWindowStep : QuestStepData
    {
        public string WindowName;
    }

    public class CloseWindowStepLogic : IQuestStep, IDependent
    {
        private CloseWindowStep _data;

        [Dependency]
        public BaseUiController UiController { get; set; }

        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as CloseWindowStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                if (_data.IsCompleted)
                {
                    obs.OnCompleted();
                }
                else
                {
                    // The window name is passed as stored in the step data; its meaning is up to
                    // the UI controller.
                    UiController.CloseWindow(_data.WindowName);
                    _data.IsCompleted = true;
                    obs.OnCompleted();
                }
                return Disposable.Empty;
            });
        }
    }
}
