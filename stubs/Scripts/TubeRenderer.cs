// Stand-in for TubeRenderer (a community script that draws a LineRenderer's points as a 3D tube): it keeps
// the points and material; no mesh is built.
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
	public Material material;
	// Whether the tube follows the line again at every update (the game turns it off when the line is fixed).
	public bool setting = true;
	private Vector3[] positions = new Vector3[0];

	public void SetPositions(Vector3[] points) => positions = (Vector3[])points.Clone();
}
