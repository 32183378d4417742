// Stand-in for the engine's UI module (namespace UnityEngine): Canvas, CanvasGroup, RectTransformUtility and the text enums uGUI uses. Nothing is drawn; the screen is Screen.width x height.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;
		public Camera worldCamera;
		public int sortingOrder;
		public float scaleFactor = 1f;

		public Canvas rootCanvas
		{
			get
			{
				var root = this;
				for (var t = transform.parent; t != null; t = t.parent)
				{
					var c = t.GetComponent<Canvas>();
					if (c != null) root = c;
				}
				return root;
			}
		}

		public bool isRootCanvas => rootCanvas == this;

		// Overlay and camera canvases cover the whole screen.
		public Rect pixelRect
		{
			get
			{
				var root = rootCanvas;
				if (root.renderMode == RenderMode.ScreenSpaceCamera && root.worldCamera != null) return root.worldCamera.pixelRect;
				return new Rect(0, 0, Screen.width, Screen.height);
			}
		}
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] float m_Alpha = 1f;
		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable = true;
		public bool ignoreParentGroups;
	}

	public static class RectTransformUtility
	{
		// Screen point to world point on the plane of rect: overlay canvases (no camera) use screen
		// coordinates as world coordinates, as Unity does.
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
		{
			worldPoint = screenPoint;
			if (cam == null) return true;
			var ray = cam.ScreenPointToRay(screenPoint);
			var normal = rect.rotation * Vector3.back;
			float denom = Vector3.Dot(ray.direction, normal);
			if (Mathf.Abs(denom) < 1e-6f) return false;
			float dist = Vector3.Dot(rect.position - ray.origin, normal) / denom;
			if (dist < 0f) return false;
			worldPoint = ray.origin + ray.direction * dist;
			return true;
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
			=> ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var local) && rect.rect.Contains(local);
	}
}
