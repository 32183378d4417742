using System;
using System.Collections.Generic;

namespace WELVOVEX
{
    /// <summary>
    /// The release the server announces (api/update/lastest): the application and asset versions,
    /// how to update, the text shown, and the asset bundles of that asset version.
    /// </summary>
    [Serializable]
    public class AppVersionInfo
    {
        public string applicationVersion;
        public string assetVersion;
        public string assetHash;
        public UpdateMode mode;
        public string title;
        public string content;
        public List<AssetBundleInfo> AssetBundleInfos = new List<AssetBundleInfo>();
    }

    [Serializable]
    public class AssetBundleInfo
    {
        public string path;
        public long size;
    }

    public enum UpdateMode
    {
        Force,
        Assset,
        Version,
    }
}
