/*
 * Reads "key: value" lines from app_config.cfg in the streaming assets folder and sets the static
 * DEMO_MODE and USE_MAP_BOX flags. If the file is missing or the request fails, the defaults stay.
 */
using Cysharp.Threading.Tasks;
using System;
using System.IO;

public static class AppConfig
{
    public static bool DEMO_MODE = false;
    public static bool USE_MAP_BOX = true;
    public static async UniTask Load()
    {
        var filePath = Path.Combine(UnityEngine.Application.streamingAssetsPath, "app_config.cfg");
        System.Collections.Generic.IEnumerable<string> lines = null;
        // A streaming assets path that is a URL cannot be read with File, so it is fetched with
        // UnityWebRequest and polled each frame until done.
        if (filePath.Contains("://"))
        {
            using (var request = UnityEngine.Networking.UnityWebRequest.Get(filePath))
            {
                var op = request.SendWebRequest();
                while (!op.isDone)
                    await UniTask.Yield();
                if (string.IsNullOrEmpty(request.error))
                    lines = request.downloadHandler.text.Split('\n');
            }
        }
        else if (File.Exists(filePath))
        {
            lines = await FileEx.ReadAllLinesAsync(filePath);
        }
        if (lines != null)
        {
            foreach (var line in lines)
            {
                // "DEMO_MODE: true" splits into "DEMO_MODE" and " true", and both are trimmed.
                // Unknown keys are ignored. A value that fails bool.TryParse sets the flag to
                // false, since the out argument is always written.
                var kv = line.Split(':');
                switch (kv[0].Trim())
                {
                    case "DEMO_MODE":
                        bool.TryParse(kv[1].Trim(), out DEMO_MODE);
                        break;
                    case "USE_MAP_BOX":
                        bool.TryParse(kv[1].Trim(), out USE_MAP_BOX);
                        break;
                }
            }
        }
    }
}
