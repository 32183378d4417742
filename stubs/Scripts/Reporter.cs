// Stand-in for Reporter (Unity "Logs Viewer" asset): its in-game log window; the host draws no GUI, so
// OnGUIDraw draws nothing.
using UnityEngine;

public class Reporter : MonoBehaviour
{
	public void OnGUIDraw() { }
}
