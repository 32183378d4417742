// Stand-in for LucidSightTools (LSLog, bundled with the Colyseus Unity SDK) and for the LucidSight.*
// namespaces the game names only in usings (each needs one type to exist outside this assembly).
namespace LucidSightTools
{
	public static class LSLog
	{
		public static void Log(object message) => UnityEngine.Debug.Log(message);
	}
}

namespace LucidSight { internal class NamespaceMarker { } }
namespace LucidSight.ColyseusSDK { internal class NamespaceMarker { } }
namespace LucidSight.Runtime.ColyseusSDK { internal class NamespaceMarker { } }
namespace LucidSight.Tools { internal class NamespaceMarker { } }
namespace LucidSight.DI.Usage { internal class NamespaceMarker { } }
namespace Mirabo.SDK.Network.Colyseus { internal class NamespaceMarker { } }
