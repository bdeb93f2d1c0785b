/*
 * Init receives QuestStepData exposed by Data; RunStep returns a UniRx observable of Unit.
 */
using System;
using UniRx;

namespace DRARITEC.DormeNo.Quest
{
    public interface IQuestStep
    {
        IObservable<Unit> RunStep();
        QuestStepData Data { get; }
        void Init(QuestStepData data);
    }
}
