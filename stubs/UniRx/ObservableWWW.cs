// Replacement for UniRx's ObservableWWW over the engine's WWW: the result when the request is done, its error otherwise.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        /// <summary>
        /// The progress argument is ignored here and in the other two methods; UniRx reports
        /// download progress to it.
        /// </summary>
        public static IObservable<string> Get(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<string>((observer, cancel) => Fetch(() => new WWW(url, null, headers), www => www.text, observer, cancel));
        }

        public static IObservable<byte[]> GetAndGetBytes(string url, Dictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<byte[]>((observer, cancel) => Fetch(() => new WWW(url, null, headers), www => www.bytes, observer, cancel));
        }

        /// <summary>Downloads the bundle (no cache); its content is the engine's asset bundle registered under the URL's file name.</summary>
        public static IObservable<AssetBundle> LoadFromCacheOrDownload(string url, int version, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<AssetBundle>((observer, cancel) => Fetch(() => new WWW(url), www => AssetBundle.LoadFromFile(url), observer, cancel));
        }

        private static IEnumerator Fetch<T>(Func<WWW> create, Func<WWW, T> result, IObserver<T> observer, CancellationToken cancel)
        {
            using (var www = create())
            {
                while (!www.isDone)
                {
                    yield return null;
                    if (cancel.IsCancellationRequested) yield break;
                }
                if (!string.IsNullOrEmpty(www.error))
                {
                    // Errors arrive as a plain Exception here, where UniRx raises its
                    // WWWErrorException.
                    observer.OnError(new Exception(www.error));
                    yield break;
                }
                observer.OnNext(result(www));
                observer.OnCompleted();
            }
        }
    }
}
