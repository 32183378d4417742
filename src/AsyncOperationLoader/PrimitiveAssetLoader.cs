/*
 * Loads one Unity object by path and shares it with every caller. Load queues its callback pair
 * and starts one load if none is running, and Finish answers every queued pair with the result.
 */
using System;
using System.Collections.Generic;
using AsyncOperationLoader.Preset;
using UnityEngine;
using Object = UnityEngine.Object;

namespace AsyncOperationLoader
{
    /// <summary>
    /// Loads the asset at path, from Addressables or else from Resources. Callbacks that arrive
    /// while a load runs wait for it; after Unload the next Load starts again.
    /// </summary>
    public class PrimitiveAssetLoader<T> : IAssetLoader<T> where T : Object
    {
        private readonly string m_path;
        private readonly bool m_addressable;
        private AddressableAssetLoader<T> m_addressableLoader;
        private readonly List<(Action<IAssetLoader<T>> success, Action<Exception> failed)> m_waiting = new List<(Action<IAssetLoader<T>>, Action<Exception>)>();

        public static PrimitiveAssetLoader<T> Instantiate(string path, bool addressable)
        {
            return new PrimitiveAssetLoader<T>(path, addressable);
        }

        private PrimitiveAssetLoader(string path, bool addressable)
        {
            m_path = path;
            m_addressable = addressable;
        }

        public T asset { get; private set; }
        /// <summary>
        /// Reads 1 once an asset is held; otherwise it reads the Addressables loader's 0 or 1, and
        /// 0 for Resources or before any load.
        /// </summary>
        public float progress => asset != null ? 1f : m_addressableLoader?.progress ?? 0f;
        public bool running { get; private set; }

        public void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed)
        {
            if (asset != null)
            {
                onSuccess?.Invoke(this);
                return;
            }
            m_waiting.Add((onSuccess, onFailed));
            // A second Load during a running load only queues its callbacks.
            if (running) return;
            running = true;
            if (m_addressable)
            {
                m_addressableLoader = new AddressableAssetLoader<T>(m_path);
                m_addressableLoader.Load(x => Finish(x.asset, null), e => Finish(null, e));
            }
            else
            {
                var loaded = Resources.Load<T>(m_path);
                // Resources.Load is synchronous, so Finish and every callback run before this Load
                // returns.
                Finish(loaded, loaded == null ? new Exception($"[PrimitiveAssetLoader] {m_path} not found") : null);
            }
        }

        private void Finish(T loaded, Exception error)
        {
            running = false;
            // On failure asset stays null, so the next Load tries again.
            asset = loaded;
            // The queue is copied and cleared first, so a failure callback that calls Load again
            // starts a fresh load instead of changing the list being walked.
            var waiting = m_waiting.ToArray();
            m_waiting.Clear();
            foreach (var (success, failed) in waiting)
            {
                if (error == null) success?.Invoke(this);
                else failed?.Invoke(error);
            }
        }

        public void Unload()
        {
            // Releases the Addressables handle and drops the asset; the next Load starts again.
            m_addressableLoader?.Unload();
            m_addressableLoader = null;
            asset = null;
        }
    }
}
