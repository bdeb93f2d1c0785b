// Replacement for UniRx's ObservableDestroyTrigger, which AddTo(GameObject) puts on the GameObject.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    /// <summary>Disposes what AddTo gave it when its GameObject is destroyed.</summary>
    public class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly CompositeDisposable _disposables = new CompositeDisposable();

        public void AddDisposableOnDestroy(IDisposable disposable) => _disposables.Add(disposable);

        private void OnDestroy() => _disposables.Dispose();
    }
}
