// Stand-in for ObservableUnityWebRequest, an extra script beside UniRx (not part of the package): HTTP GETs
// over UnityWebRequest as observables that yield the body once and complete, or fail with the request's error.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.Networking;

namespace UniRx
{
    public static class ObservableUnityWebRequest
    {
        public static IObservable<string> GetAsObservable(string url, IDictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<string>((observer, token) => Fetch(url, headers, progress, observer, token, r => r.downloadHandler.text));
        }

        public static IObservable<byte[]> GetBytesAsObservable(string url, IDictionary<string, string> headers = null, IProgress<float> progress = null)
        {
            return Observable.FromCoroutine<byte[]>((observer, token) => Fetch(url, headers, progress, observer, token, r => r.downloadHandler.data));
        }

        static IEnumerator Fetch<T>(string url, IDictionary<string, string> headers, IProgress<float> progress,
            IObserver<T> observer, CancellationToken token, Func<UnityWebRequest, T> read)
        {
            using (var request = UnityWebRequest.Get(url))
            {
                if (headers != null)
                    foreach (var header in headers)
                        request.SetRequestHeader(header.Key, header.Value);
                var operation = request.SendWebRequest();
                while (!operation.isDone)
                {
                    if (token.IsCancellationRequested)
                        yield break;
                    progress?.Report(request.downloadProgress);
                    yield return null;
                }
                if (request.isNetworkError || request.isHttpError)
                {
                    observer.OnError(new Exception(request.error));
                    yield break;
                }
                progress?.Report(1f);
                observer.OnNext(read(request));
                observer.OnCompleted();
            }
        }
    }
}
