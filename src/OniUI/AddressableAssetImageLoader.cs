/*
 * Loads one asset at a time through Addressables and keeps its handle until Unload or a load of
 * another id. Load<T> fetches a single asset by a lowercased id; LoadMultipleSprite fetches every
 * sprite at a sheet path and keeps one by index. Both share handle and currentLoadId, so asking
 * again for the current id reuses the handle. onComplete fires at once if the handle is done, or
 * from the Completed event otherwise, and a null result throws.
 */
namespace OniUI
{
    using jp.co.galvivio.Mobile.OniLand;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.AddressableAssets;
    using UnityEngine.ResourceManagement.AsyncOperations;

    public class AddressableAssetImageLoader : AssetImageLoaderBase
    {
        private AsyncOperationHandle handle;
        private UnityEngine.Object _asset;
        private string currentLoadId;

        public override UnityEngine.Object asset => _asset;

        public override void Load<T>(string loadId)
        {
            loadId = loadId.ToLower();

            // A released or never-used handle is invalid, so the first call, and any call after
            // Unload, always starts a new load.
            if (!handle.IsValid() || currentLoadId != loadId)
            {
                Unload();
                _ = currentLoadId;
                currentLoadId = loadId;
                handle = Addressables.LoadAssetAsync<T>(loadId);
            }

            if (handle.IsDone)
            {
                if (handle.Result != null)
                {
                    this._asset = handle.Result as UnityEngine.Object;
                    onComplete?.Invoke();
                }
                else
                {
                    throw new Exception("[AddressableImageLoader] Could not load image " + loadId);
                }
            }
            else
            {
                // Each call made while the load is pending adds another handler, so onComplete
                // runs once per call.
                handle.Completed += (op) =>
                {
                    if (handle.Result != null)
                    {
                        this._asset = handle.Result as UnityEngine.Object;
                        onComplete?.Invoke();
                    }
                    else
                    {
                        throw new Exception("[AddressableImageLoader] Could not load image " + loadId);
                    }
                };
            }
        }

        public override void LoadMultipleSprite(string loadId, int index)
        {
            // Unlike in Load, the id is compared and stored as given.
            if (!handle.IsValid() || currentLoadId != loadId)
            {
                Unload();
                currentLoadId = loadId;
                var address = $"Assets/AssetBundles/{loadId}.png";

                handle = Addressables.LoadAssetAsync<IList<Sprite>>(address);
            }

            if (handle.IsDone)
            {
                if (handle.Result != null)
                {
                    // ElementAtOrDefault yields null for an index past the end, e.g. index 3 of
                    // two sprites, and onComplete still runs.
                    this._asset = (handle.Result as IList<Sprite>).ElementAtOrDefault(index);
                    onComplete?.Invoke();
                }
                else
                {
                    throw new Exception($"[AddressableImageLoader] Could not load image {loadId}:{index}");
                }
            }
            else
            {
                handle.Completed += (op) =>
                {
                    if (handle.Result != null)
                    {
                        this._asset = (handle.Result as IList<Sprite>).ElementAtOrDefault(index);
                        onComplete?.Invoke();
                    }
                    else
                    {
                        throw new Exception($"[AddressableImageLoader] Could not load image {loadId}:{index}");
                    }
                };
            }
        }

        public override void Unload()
        {
            if (handle.IsValid())
            {
                _asset = null;
                // currentLoadId is left as it is; the released handle becomes invalid, and that
                // alone forces the next load to start fresh.
                Addressables.Release(handle);
            }
        }

    }
}
