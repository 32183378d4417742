/*
 * Wraps PrimitiveAssetLoader<T> in the HomeAssetLoader family, so callers get a typed loader
 * through HomeAssetLoader<T>.Instantiate(path). Loading, progress, running state, the asset and
 * unloading are all forwarded to the inner loader created in the constructor.
 */
using System;
using AsyncOperationLoader;
using Object = UnityEngine.Object;

public abstract class HomeAssetLoader : SelectableAssetLoader<HomeAssetLoader>
{
    protected HomeAssetLoader()
    {
    }
}

public class HomeAssetLoader<T> : HomeAssetLoader, IAssetLoader<T>
    where T : Object
{
    private PrimitiveAssetLoader<T> m_primitiveAssetLoader;

    public static HomeAssetLoader<T> Instantiate(string path)
    {
        return new HomeAssetLoader<T>(path);
    }

    private HomeAssetLoader(string path)
    {
        m_primitiveAssetLoader = PrimitiveAssetLoader<T>.Instantiate(path, true);
    }

    public void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed)
    {
        // onSuccess receives this wrapper rather than the inner loader, so callers stay within the
        // HomeAssetLoader type.
        m_primitiveAssetLoader.Load(_ => { onSuccess?.Invoke(this); }, onFailed);
    }

    public T asset => m_primitiveAssetLoader.asset;
    public override float progress => m_primitiveAssetLoader.progress;
    public override bool running => m_primitiveAssetLoader.running;

    public override void Unload()
    {
        m_primitiveAssetLoader.Unload();
    }
}
