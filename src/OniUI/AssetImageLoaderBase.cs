namespace OniUI
{
    using System;

    /// <summary>
    /// Loads one image asset by id; onComplete fires once the asset is ready to read.
    /// </summary>
    public abstract class AssetImageLoaderBase
    {
        public Action onComplete;

        public abstract UnityEngine.Object asset { get; }

        public abstract void Load<T>(string loadId);

        public abstract void LoadMultipleSprite(string loadId, int index);

        public abstract void Unload();
    }
}
