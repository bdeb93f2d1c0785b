/*
 * Quest step that moves the active character to a fixed world position each time it runs. It has
 * no completed check. It sets the completed flag and finishes the observable synchronously.
 */
using System;
using DRARITEC.DormeNo.View;
using DRARITEC.Model;
using Newtonsoft.Json;
using UniRx;
using UnityDI;
using UnityEngine;
using UnityEngine.AI;


namespace DRARITEC.DormeNo.Quest
{
    public class ChangeActiveCharacterPositionStep : QuestStepData
    {
        public Vector3 NewPosition;
    }

    public class ChangeActiveCharacterPositionStepLogic : IQuestStep, IDependent
    {
        private ChangeActiveCharacterPositionStep _data;

        [Dependency]
        public GameModel GameModel { get; set; }
        [Dependency]
        public LocationView LocationView { get; set; }
        
        public QuestStepData Data => _data;

        public void Init(QuestStepData data)
        {
            _data = data as ChangeActiveCharacterPositionStep;
        }

        public void OnInjected()
        {
        }

        public IObservable<Unit> RunStep()
        {
            return Observable.Create<Unit>(obs =>
            {
                // World-space assignment, so the target point holds even while the character is
                // parented to another object.
                LocationView.ActiveCharacterView.transform.position = _data.NewPosition;
                
                _data.IsCompleted = true;
                obs.OnCompleted();
                
                return Disposable.Empty;
            });
        }
    }
}
