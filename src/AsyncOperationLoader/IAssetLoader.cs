using System;
using Cysharp.Threading.Tasks;

namespace AsyncOperationLoader
{
    /// <summary>
    /// Loads one asset. Load calls back once the asset is there (at once when it already is);
    /// awaiting a loader loads it and gives the asset.
    /// </summary>
    public interface IAssetLoader<out T>
    {
        T asset { get; }
        float progress { get; }
        bool running { get; }
        void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed);
        void Unload();
    }

    public interface IAsyncLoadable
    {
        UniTask LoadAsync();
    }

    public static class AssetLoaderExtensions
    {
        public static UniTask<T>.Awaiter GetAwaiter<T>(this IAssetLoader<T> loader)
        {
            var source = new UniTaskCompletionSource<T>();
            loader.Load(x => source.TrySetResult(x.asset), e => source.TrySetException(e));
            return source.Task.GetAwaiter();
        }
    }

    /// <summary>
    /// Base of a family of loaders (TSelf) that a screen picks from by type.
    /// </summary>
    public abstract class SelectableAssetLoader<TSelf> where TSelf : SelectableAssetLoader<TSelf>
    {
        public abstract float progress { get; }
        public abstract bool running { get; }
        public abstract void Unload();
    }
}
