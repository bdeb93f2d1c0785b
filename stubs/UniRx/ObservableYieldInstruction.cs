// Replacement for UniRx's ObservableYieldInstruction<T>: a coroutine yield that waits until the observable ends.
using System;
using System.Collections;

namespace UniRx
{
    public class ObservableYieldInstruction<T> : IEnumerator
    {
        private readonly bool _throwOnError;
        private bool _done;

        public ObservableYieldInstruction(IObservable<T> source, bool throwOnError)
        {
            _throwOnError = throwOnError;
            source.Subscribe(System.Reactive.Observer.Create<T>(value => Result = value, error =>
            {
                Error = error;
                _done = true;
            }, () => _done = true));
        }

        public T Result { get; private set; }
        public Exception Error { get; private set; }
        public bool HasError => Error != null;

        public object Current => null;

        public bool MoveNext()
        {
            if (!_done) return true;
            if (_throwOnError && HasError) throw Error;
            return false;
        }

        public void Reset()
        {
        }
    }
}
