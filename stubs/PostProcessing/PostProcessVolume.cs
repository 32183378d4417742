// Stand-in for Unity Post Processing v2 (UnityEngine.Rendering.PostProcessing): the volume component,
// which only keeps whether it is enabled; no effect is rendered.
namespace UnityEngine.Rendering.PostProcessing
{
	public class PostProcessVolume : MonoBehaviour
	{
	}
}
