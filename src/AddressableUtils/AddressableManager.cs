using System.IO;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace AddressableUtils.Preset
{
    /// <summary>
    /// Starts Addressables and tells which asset build this player carries (BuildInfo, shipped in
    /// StreamingAssets/Addressables/build_info.json). The catalog in use is the one of that build
    /// until UpdateRemoteCatalogAsync switches to another asset hash.
    /// </summary>
    public static class AddressableManager
    {
        public class AddressableBuildInfo
        {
            public string Environment;
            public string AssetHash;
            public string AssetVerson;
        }

        private static AddressableBuildInfo buildInfo;

        public static AddressableBuildInfo BuildInfo => buildInfo ??= ReadBuildInfo();

        /// <summary>
        /// The asset hash whose catalog is loaded.
        /// </summary>
        public static string CatalogHash { get; private set; }

        public static async UniTask InitializeAsync()
        {
            await Addressables.InitializeAsync().Task;
            CatalogHash = BuildInfo.AssetHash;
        }

        /// <summary>
        /// Switches to the catalog of assetHash. Only the shipped catalog exists on this machine:
        /// another hash is noted and the shipped assets stay in use.
        /// </summary>
        public static UniTask UpdateRemoteCatalogAsync(string assetHash)
        {
            if (assetHash != BuildInfo.AssetHash)
            {
                Debug.LogWarning($"[AddressableManager] no remote catalog for {assetHash}; using {BuildInfo.AssetHash}");
            }
            CatalogHash = assetHash;
            return UniTask.CompletedTask;
        }

        private static AddressableBuildInfo ReadBuildInfo()
        {
            var path = Path.Combine(Application.streamingAssetsPath, "Addressables", "build_info.json");
            if (!File.Exists(path))
            {
                Debug.LogError("[AddressableManager] build info missing: " + path);
                return new AddressableBuildInfo();
            }
            return JsonConvert.DeserializeObject<AddressableBuildInfo>(File.ReadAllText(path));
        }

        /// <summary>
        /// The build target name the asset server files builds under (as UpdateScreen.GetTargetPath).
        /// </summary>
        public static string ToPlatformString(this RuntimePlatform platform)
        {
            switch (platform)
            {
                case RuntimePlatform.WindowsPlayer:
                case RuntimePlatform.WindowsEditor:
                    return "StandaloneWindows64";
                case RuntimePlatform.OSXPlayer:
                case RuntimePlatform.OSXEditor:
                    return "StandaloneOSX";
                case RuntimePlatform.Android:
                    return "Android";
                case RuntimePlatform.IPhonePlayer:
                    return "iOS";
                default:
                    return platform.ToString();
            }
        }
    }
}
