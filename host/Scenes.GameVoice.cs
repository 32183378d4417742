using UnityEngine;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>GameScene's voice chat (a share ride with voice on): the voice-call prefab the game controller makes once
        /// the voice room is joined (the peer factory first, as the controller takes it in Awake).</summary>
        static void GameVoice(GameController game)
        {
            EngineHost.RegisterPrefab("Prefabs/VoiceCall", () => Node("VoiceCall", null, typeof(WELVOVEXPeerHandlerFactory), typeof(WELVOVEXVoiceCallController)));
            Set(game, "_voiceCallPrefab", Resources.Load<GameObject>("Prefabs/VoiceCall").GetComponent<WELVOVEXVoiceCallController>());
        }
    }
}
