/*
 * Loads one effect prefab per distinct effect path, builds an instance pool for each once all
 * loads finish, and plays pooled effects for item skills. Load stores the parent and paths and
 * starts a chain of SynchronizingObject steps, and the outer step sets IsLoaded. PlayEffect looks
 * up the pool by path, so the pools must be built and the path must be among those loaded. IsShied
 * is a flag that ShieldItem raises for its duration.
 */
using AsyncOperationLoader;
using System;
using System.Collections.Generic;
using UniRx.Async;
using UnityEngine;

public class ItemSkillResolver
{
    private const int EffectPoolSize = 1;

    public bool IsShied { get; set; } = false;

    private string[] m_effectPaths;

    public bool IsLoaded = false;

    private Transform m_effectParent;

    void onFailed(Exception exception)
    {
        Debug.LogError(exception);
    }

    private readonly Dictionary<string, HomeAssetLoader<EffectBase>> m_itemEffectAssetLoaderCollection
        = new Dictionary<string, HomeAssetLoader<EffectBase>>()
        ;

    public readonly Dictionary<string, InstancePool<EffectBase>> ItemEffectInstancePoolCollection
        = new Dictionary<string, InstancePool<EffectBase>>()
        ;

    public ItemSkillResolver()
    {
        Debug.Log("ItemSkillResolver init");
    }

    public void Load(Transform effectParent, string[] effectPaths)
    {
        m_effectPaths = effectPaths;
        m_effectParent = effectParent;
        LoadAsset();
    }

    private void LoadAsset()
    {
        var onLoadedEffectCount = new SynchronizingObject(LoadEffectAssetCollection);

        var end = new SynchronizingObject(synchronizingObject =>
        {
            IsLoaded = true;
            synchronizingObject.Complete();
        });

        end.Add(onLoadedEffectCount);

        end.Start();
    }

    private void LoadEffectAssetCollection(SynchronizingObject synchronizingObject)
    {
        m_itemEffectAssetLoaderCollection.Clear();
        void tryLoadAssetFromResources(string assetPath)
        {
            if (string.IsNullOrEmpty(assetPath))
            {
                return;
            }
            // Empty and repeated paths are skipped, so each loader is keyed by a distinct path.
            if (m_itemEffectAssetLoaderCollection.TryGetValue(assetPath, out var _))
            {
                return;
            }
            m_itemEffectAssetLoaderCollection.Add(assetPath, HomeAssetLoader<EffectBase>.Instantiate(assetPath));
        }

        for (var i = 0; i < m_effectPaths.Length; i++)
        {
            tryLoadAssetFromResources(m_effectPaths[i]);
        }

        // Each successful load decrements count, and the pools are built only when it reaches
        // zero, so every loader must report success; onFailed only logs. With no paths, no loader
        // runs and this callback is never reached.
        var count = m_itemEffectAssetLoaderCollection.Count;
        void callback(IAssetLoader<EffectBase> _)
        {
            if (--count == 0)
            {
                new SynchronizingObject(InstantiateItemEffectInstancePoolCollection)
                    .Start();

                synchronizingObject.Complete();
            }
        }
        foreach (var assetLoader in m_itemEffectAssetLoaderCollection.Values)
        {
            assetLoader.Load(callback, onFailed);
        }
    }

    private void InstantiateItemEffectInstancePoolCollection(SynchronizingObject synchronizingObject)
    {
        ItemEffectInstancePoolCollection.Clear();
        foreach (var iterator in m_itemEffectAssetLoaderCollection)
            ItemEffectInstancePoolCollection.Add(iterator.Key,
            new InstancePool<EffectBase>(() => EffectBase.Instantiate(iterator.Value.asset), EffectPoolSize));
        synchronizingObject.Complete();
    }

    public async UniTask PlayEffect(string effectPath, float time = 0.75f, System.Threading.CancellationToken ct = default)
    {
        Debug.Log("PlayEffect: " + effectPath);
        // The pooled instance is parented under the effect parent and its transform reset;
        // OnComplete after the delay fires the callback that pushes it back.
        var itemEffect = ItemEffectInstancePoolCollection[effectPath].Pop();
        itemEffect.transform.SetParent(m_effectParent);
        SA_Extensions_Transform.Reset(itemEffect.transform);
        itemEffect.Play(effect =>
        {
            ItemEffectInstancePoolCollection[effectPath].Push(itemEffect);
        });
        // time is in seconds; every caller passes 0.75.
        await UniTask.Delay(TimeSpan.FromSeconds(time));
        itemEffect.OnComplete();
    }
}
