// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): UILineRenderer keeps its points and settings;
// nothing is drawn.
namespace UnityEngine.UI.Extensions
{
	public class UILineRenderer : MaskableGraphic
	{
		[SerializeField] private Vector2[] m_points = new Vector2[0];
		[SerializeField] private float lineThickness = 2f;
		[SerializeField] private float m_Resolution;
		[SerializeField] private Sprite m_Sprite;

		public Vector2[] Points
		{
			get => m_points;
			set => m_points = value ?? new Vector2[0];
		}

		public float LineThickness
		{
			get => lineThickness;
			set => lineThickness = value;
		}

		public float Resolution
		{
			get => m_Resolution;
			set => m_Resolution = value;
		}

		public Sprite sprite
		{
			get => m_Sprite;
			set => m_Sprite = value;
		}
	}
}
