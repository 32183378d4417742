// Stand-in for UnityEngine rendering components: Renderer, MeshRenderer, MeshFilter, Mesh (state only, nothing drawn).
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		// Unity keeps one material a slot: material is the first, materials a copy of all.
		public Material material
		{
			get { if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1]; return m_Materials[0] ??= new Material(); }
			set { if (m_Materials == null || m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; }
		}
		/// <summary>
		/// material and sharedMaterial are the same slot here, whereas Unity's material getter
		/// gives the renderer its own copy.
		/// </summary>
		public Material sharedMaterial { get => material; set => material = value; }
		public Material[] materials { get { var _ = material; return (Material[])m_Materials.Clone(); } set => m_Materials = (Material[])value?.Clone(); }
		public Material[] sharedMaterials { get => materials; set => materials = value; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		/// <summary>
		/// This stub gives an empty box at the transform position, while Unity derives the bounds
		/// from the rendered geometry.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
		Material[] m_Materials;
	}
	public class MeshRenderer : Renderer { }
	public sealed class MeshFilter : Component
	{
		public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
		public Mesh sharedMesh { get => mesh; set => mesh = value; }
		Mesh m_Mesh;
	}
	public sealed class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Color[] colors { get; set; } = new Color[0];
		public int vertexCount => vertices.Length;
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; normals = new Vector3[0]; colors = new Color[0]; }
		/// <summary>
		/// Both recalculations do nothing here, while Unity computes normals and bounds from the
		/// vertices.
		/// </summary>
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void SetVertices(System.Collections.Generic.List<Vector3> v) => vertices = v.ToArray();
		public void SetTriangles(int[] t, int submesh) => triangles = t;
		public void SetUVs(int channel, System.Collections.Generic.List<Vector2> v) => uv = v.ToArray();
	}
}
