/*
 * Wraps one AddressableAssetImageLoader per load and passes its asset through. Only one load is
 * allowed until Unload. Unload releases the inner loader and detaches its callback, which allows a
 * new load; a second load before that throws InvalidOperationException.
 */
namespace OniUI
{
    using System;
    using UnityEngine;

    public class SelectableAssetImageLoader : AssetImageLoaderBase
    {
        private AssetImageLoaderBase internalLoader = null;

        public override UnityEngine.Object asset => internalLoader?.asset;

        private static AssetImageLoaderBase InstantiateLoader()
        {
            return new AddressableAssetImageLoader();
        }

        public override void Load<T>(string loadId)
        {
            if (internalLoader != null) throw new System.InvalidOperationException();

            internalLoader = InstantiateLoader();
            // onComplete is copied now, so setting it on this object after the load starts doesn't
            // reach the inner loader.
            internalLoader.onComplete = this.onComplete;
            internalLoader.Load<T>(loadId);
        }

        public override void LoadMultipleSprite(string loadId, int index)
        {
            if (internalLoader != null) throw new System.InvalidOperationException();

            internalLoader = InstantiateLoader();
            internalLoader.onComplete = this.onComplete;
            internalLoader.LoadMultipleSprite(loadId, index);
        }

        public override void Unload()
        {
            if (internalLoader != null)
            {
                internalLoader.Unload();
                internalLoader.onComplete = null;
                internalLoader = null;
            }
        }

    }
}
