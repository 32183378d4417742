// Stand-in for Stan's Assets foundation extensions (SA_Extensions_Transform, SA_Extensions_RectTransform):
// Reset puts a transform back to its parent's origin, unrotated and unscaled.
using UnityEngine;

public static class SA_Extensions_Transform
{
	public static void Reset(this Transform transform)
	{
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		transform.localScale = Vector3.one;
	}
}

public static class SA_Extensions_RectTransform
{
	public static void Reset(this RectTransform rectTransform)
	{
		rectTransform.anchoredPosition3D = Vector3.zero;
		rectTransform.localRotation = Quaternion.identity;
		rectTransform.localScale = Vector3.one;
	}
}
