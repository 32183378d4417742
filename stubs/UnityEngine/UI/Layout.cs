// Stand-in for uGUI's layout, scaling, raycasting and effect components (UnityEngine.UI). They keep their
// settings; no layout pass runs, so LayoutRebuilder has nothing to rebuild. CanvasScaler computes the
// canvas scale factor from the screen size as Unity does; GraphicRaycaster tests the graphics' rects.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class LayoutGroup : UIBehaviour { }

	public class GridLayoutGroup : LayoutGroup
	{
		public Vector2 cellSize = new Vector2(100f, 100f);
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
	}

	public class CanvasScaler : UIBehaviour
	{
		public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
		public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }

		public ScaleMode uiScaleMode = ScaleMode.ConstantPixelSize;
		public float scaleFactor = 1f;
		public Vector2 referenceResolution = new Vector2(800f, 600f);
		public ScreenMatchMode screenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
		public float matchWidthOrHeight;

		void Update()
		{
			var canvas = GetComponent<Canvas>();
			if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
			float scale = scaleFactor;
			if (uiScaleMode == ScaleMode.ScaleWithScreenSize && referenceResolution.x > 0f && referenceResolution.y > 0f && Screen.width > 0 && Screen.height > 0)
			{
				float w = Screen.width / referenceResolution.x, h = Screen.height / referenceResolution.y;
				switch (screenMatchMode)
				{
					case ScreenMatchMode.MatchWidthOrHeight:
						scale = Mathf.Pow(2f, Mathf.Lerp(Mathf.Log(w, 2f), Mathf.Log(h, 2f), matchWidthOrHeight));
						break;
					case ScreenMatchMode.Expand: scale = Mathf.Min(w, h); break;
					case ScreenMatchMode.Shrink: scale = Mathf.Max(w, h); break;
				}
			}
			canvas.scaleFactor = scale;
		}
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster
	{
		public override Camera eventCamera
		{
			get
			{
				var canvas = GetComponent<Canvas>();
				return canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
			}
		}

		// Every active raycast target under this canvas whose rect holds the point, topmost (last drawn) first.
		public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
		{
			var canvas = GetComponent<Canvas>();
			if (canvas == null) return;
			var cam = eventCamera;
			var graphics = GetComponentsInChildren<Graphic>();
			for (int i = graphics.Length - 1; i >= 0; i--)
			{
				var g = graphics[i];
				if (!g.raycastTarget || !g.IsActive() || g.rectTransform == null) continue;
				if (!RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, eventData.position, cam)) continue;
				resultAppendList.Add(new RaycastResult
				{
					gameObject = g.gameObject, module = this, index = resultAppendList.Count, depth = i,
					sortingOrder = canvas.sortingOrder, screenPosition = eventData.position
				});
			}
		}
	}
}
