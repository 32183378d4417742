// Stand-in for ScrollRectEnsureVisible (a community script kept beside a ScrollRect): CenterOnItem scrolls
// the content so that the item's center sits at the center of the view.
using UnityEngine;
using UnityEngine.UI;

public class ScrollRectEnsureVisible : MonoBehaviour
{
	public void CenterOnItem(RectTransform target)
	{
		var scroll = GetComponent<ScrollRect>();
		if (scroll == null || scroll.content == null || target == null) return;
		var view = scroll.viewport != null ? scroll.viewport : (RectTransform)scroll.transform;
		Vector3 itemCenter = view.InverseTransformPoint(target.TransformPoint(target.rect.center));
		Vector3 offset = (Vector3)view.rect.center - itemCenter;
		if (!scroll.horizontal) offset.x = 0;
		if (!scroll.vertical) offset.y = 0;
		scroll.content.anchoredPosition += new Vector2(offset.x, offset.y);
	}
}
