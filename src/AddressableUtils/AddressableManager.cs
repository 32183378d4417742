using System.IO;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace AddressableUtils.Preset
{
    /// <summary>
    /// Starts Addressables and tells which asset build this player carries (BuildInfo, shipped in
    /// StreamingAssets/Addressables/build_info.json).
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

        public static async UniTask InitializeAsync()
        {
            await Addressables.InitializeAsync().Task;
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
