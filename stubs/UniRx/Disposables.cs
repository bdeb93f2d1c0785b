// Replacement for UniRx's disposables: Disposable.Empty and Create, CompositeDisposable and AddTo.
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx.Triggers;
using UnityEngine;

namespace UniRx
{
    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;

        public static IDisposable Create(Action dispose) => System.Reactive.Disposables.Disposable.Create(dispose);
    }

    /// <summary>Disposes everything it holds on Dispose or Clear; what is added after Dispose is disposed at once.</summary>
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        /// <summary>
        /// No lock guards this list, unlike UniRx's CompositeDisposable, which locks each change.
        /// </summary>
        private readonly List<IDisposable> _items = new List<IDisposable>();
        public bool IsDisposed { get; private set; }

        public int Count => _items.Count;
        public bool IsReadOnly => false;

        /// <summary>
        /// A null item is kept as is here, or throws NullReferenceException once disposed, unlike
        /// UniRx, which throws ArgumentNullException.
        /// </summary>
        public void Add(IDisposable item)
        {
            if (IsDisposed)
            {
                item.Dispose();
                return;
            }
            _items.Add(item);
        }

        public bool Remove(IDisposable item)
        {
            if (!_items.Remove(item)) return false;
            item.Dispose();
            return true;
        }

        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var item in items) item.Dispose();
        }

        public void Dispose()
        {
            if (IsDisposed) return;
            IsDisposed = true;
            Clear();
        }

        public bool Contains(IDisposable item) => _items.Contains(item);
        public void CopyTo(IDisposable[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<IDisposable> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes when the GameObject is destroyed (through an ObservableDestroyTrigger on it).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            ObservableTriggerExtensions.GetOrAdd<ObservableDestroyTrigger>(gameObject).AddDisposableOnDestroy(disposable);
            return disposable;
        }
    }
}
