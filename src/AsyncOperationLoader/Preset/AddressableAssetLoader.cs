/*
 * Wraps one Addressables load of m_key in IAssetLoader. The first Load starts the handle, and
 * later Loads share that handle. Every callback fires once the handle completes. progress is only
 * ever 0 or 1.
 */
using System;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace AsyncOperationLoader.Preset
{
    /// <summary>
    /// Loads the asset at an Addressables key; Unload releases the handle.
    /// </summary>
    public class AddressableAssetLoader<T> : IAssetLoader<T>
    {
        private readonly string m_key;
        private AsyncOperationHandle<T> m_handle;
        /// <summary>
        /// Tracks whether the handle exists, since the handle struct has no null state.
        /// </summary>
        private bool m_hasHandle;

        public AddressableAssetLoader(string key)
        {
            m_key = key;
        }

        public T asset => m_hasHandle && m_handle.IsDone ? m_handle.Result : default(T);
        public float progress => m_hasHandle && m_handle.IsDone ? 1f : 0f;
        public bool running => m_hasHandle && !m_handle.IsDone;

        public void Load(Action<IAssetLoader<T>> onSuccess, Action<Exception> onFailed)
        {
            if (!m_hasHandle)
            {
                m_handle = Addressables.LoadAssetAsync<T>(m_key);
                m_hasHandle = true;
            }
            void report(AsyncOperationHandle<T> handle)
            {
                // Success needs a Succeeded status and a non-null Result; a null Result counts as
                // a failure.
                if (handle.Status == AsyncOperationStatus.Succeeded && handle.Result != null) onSuccess?.Invoke(this);
                else onFailed?.Invoke(new Exception($"[AddressableAssetLoader] Could not load {m_key}"));
            }
            // A handle that is already done reports at once; otherwise the callback waits for
            // Completed.
            if (m_handle.IsDone) report(m_handle);
            else m_handle.Completed += report;
        }

        public void Unload()
        {
            if (!m_hasHandle) return;
            // Clearing the flag first means a later Load creates a new handle.
            m_hasHandle = false;
            Addressables.Release(m_handle);
        }
    }
}
