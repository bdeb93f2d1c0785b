// Replacement for UniRx.Triggers as src uses them: components that turn the engine's messages to a
// GameObject into observables (trigger enter, became invisible).
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public class ObservableTriggerTrigger : MonoBehaviour
    {
        private Subject<Collider> _onTriggerEnter;

        private void OnTriggerEnter(Collider other) => _onTriggerEnter?.OnNext(other);

        private void OnDestroy() => _onTriggerEnter?.OnCompleted();

        public IObservable<Collider> OnTriggerEnterAsObservable() => _onTriggerEnter ?? (_onTriggerEnter = new Subject<Collider>());
    }

    public class ObservableVisibleTrigger : MonoBehaviour
    {
        private Subject<Unit> _onBecameInvisible;

        private void OnBecameInvisible() => _onBecameInvisible?.OnNext(Unit.Default);

        private void OnDestroy() => _onBecameInvisible?.OnCompleted();

        public IObservable<Unit> OnBecameInvisibleAsObservable() => _onBecameInvisible ?? (_onBecameInvisible = new Subject<Unit>());
    }

    public static class ObservableTriggerExtensions
    {
        public static IObservable<Collider> OnTriggerEnterAsObservable(this Component component)
        {
            if (component == null) return System.Reactive.Linq.Observable.Empty<Collider>();
            return GetOrAdd<ObservableTriggerTrigger>(component.gameObject).OnTriggerEnterAsObservable();
        }

        public static IObservable<Unit> OnBecameInvisibleAsObservable(this Component component)
        {
            if (component == null) return System.Reactive.Linq.Observable.Empty<Unit>();
            return GetOrAdd<ObservableVisibleTrigger>(component.gameObject).OnBecameInvisibleAsObservable();
        }

        internal static T GetOrAdd<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }
    }
}
