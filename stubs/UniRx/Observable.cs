// Replacement for UniRx's Observable operators as src calls them, handing on to System.Reactive;
// time runs on the engine's frame clock (see MainThreadDispatcher).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType
    {
        Update
    }

    public static class Observable
    {
        public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe) => Rx.Create(subscribe);

        public static IObservable<T> Concat<T>(this IEnumerable<IObservable<T>> sources) => Rx.Concat(sources);

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted) => Rx.Do(source, _ => { }, onCompleted);

        public static IObservable<T> DoOnError<T>(this IObservable<T> source, Action<Exception> onError) => Rx.Do(source, _ => { }, onError);

        public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction) => Rx.Finally(source, finallyAction);

        public static IObservable<T> First<T>(this IObservable<T> source, Func<T, bool> predicate) => Rx.FirstAsync(source, predicate);

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source) => Rx.Select(source, _ => Unit.Default);

        /// <summary>When the source completes, continues with the observable made from its last value (none: completes).</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Rx.SelectMany(Rx.TakeLast(source, 1), selector);
        }

        /// <summary>Errors with a TimeoutException when the source is silent for dueTime of scaled engine time.</summary>
        public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime) => Rx.Timeout(source, dueTime, FrameScheduler.Instance);

        /// <summary>0 once, dueTime of scaled engine time after subscription (at the earliest in the next frame), then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime) => Rx.Timer(dueTime, FrameScheduler.Instance);

        /// <summary>0, 1, 2, ... in each Update from the next frame on.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return Rx.Create<long>(observer =>
            {
                long count = 0;
                return MainThreadDispatcher.EveryUpdate(() => observer.OnNext(count++));
            });
        }

        /// <summary>The current value at subscription, then each changed value seen in Update; completes when the source is a destroyed engine object.</summary>
        public static IObservable<T> ObserveEveryValueChanged<TSource, T>(this TSource source, Func<TSource, T> propertySelector,
            FrameCountType frameCountType = FrameCountType.Update, bool fastDestroyCheck = false) where TSource : class
        {
            return Rx.Create<T>(observer =>
            {
                var comparer = EqualityComparer<T>.Default;
                var current = propertySelector(source);
                observer.OnNext(current);
                IDisposable updates = null;
                updates = MainThreadDispatcher.EveryUpdate(() =>
                {
                    if (source is UnityEngine.Object unityObject && unityObject == null)
                    {
                        updates.Dispose();
                        observer.OnCompleted();
                        return;
                    }
                    var value = propertySelector(source);
                    if (comparer.Equals(current, value)) return;
                    current = value;
                    observer.OnNext(value);
                });
                return updates;
            });
        }

        /// <summary>Runs the coroutine on the dispatcher; Unit and completion when it ends, its exception as error.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
        {
            return FromCoroutine<Unit>((observer, cancel) => Finish(coroutine(), observer, cancel));
        }

        private static IEnumerator Finish(IEnumerator routine, IObserver<Unit> observer, CancellationToken cancel)
        {
            while (true)
            {
                bool more;
                try
                {
                    more = routine.MoveNext();
                }
                catch (Exception e)
                {
                    observer.OnError(e);
                    yield break;
                }
                if (!more) break;
                yield return routine.Current;
                if (cancel.IsCancellationRequested) yield break;
            }
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>The operation once it is done (checked each frame), then completion.</summary>
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation, IProgress<float> progress = null)
        {
            return FromCoroutine<AsyncOperation>((observer, cancel) => WaitDone(asyncOperation, observer, cancel));
        }

        private static IEnumerator WaitDone(AsyncOperation operation, IObserver<AsyncOperation> observer, CancellationToken cancel)
        {
            while (!operation.isDone)
            {
                yield return null;
                if (cancel.IsCancellationRequested) yield break;
            }
            observer.OnNext(operation);
            observer.OnCompleted();
        }

        /// <summary>Runs a coroutine made for each subscriber on the dispatcher; disposing the subscription cancels it.</summary>
        internal static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
        {
            return Rx.Create<T>(observer =>
            {
                var cancel = new CancellationTokenSource();
                MainThreadDispatcher.StartCoroutineOnMain(coroutine(observer, cancel.Token));
                return System.Reactive.Disposables.Disposable.Create(cancel.Cancel);
            });
        }

        public static ObservableYieldInstruction<T> ToYieldInstruction<T>(this IObservable<T> source, bool throwOnError)
        {
            return new ObservableYieldInstruction<T>(source, throwOnError);
        }
    }

    public static class ObservableExtensions
    {
        public static IDisposable Subscribe<T>(this IObservable<T> source) => source.Subscribe(System.Reactive.Observer.Create<T>(_ => { }, Throw));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext) => source.Subscribe(System.Reactive.Observer.Create(onNext, Throw));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError) => source.Subscribe(System.Reactive.Observer.Create(onNext, onError));

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted) => source.Subscribe(System.Reactive.Observer.Create(onNext, Throw, onCompleted));

        /// <summary>An error nobody handles is thrown where it arises, as UniRx does.</summary>
        private static void Throw(Exception e) => System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
    }
}
