/*
 * Slides four intro panels at once, each toward its configured offset, or back to zero when isHide
 * is set.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IntroCavasManager : MonoBehaviour
{
	[SerializeField] private RectTransform InfoBoard;
	[SerializeField] private Vector2 InfoMoveDis;

	[SerializeField] private RectTransform MapCover;
	[SerializeField] private Vector2 MapMoveDis;

	[SerializeField] private RectTransform PlayerCover;
	[SerializeField] private Vector2 PlayerMoveDis;

	[SerializeField] private RectTransform Meter;
	[SerializeField] private Vector2 MeterMoveDis;
	public float scrollSpeed = 3;
	public bool isHide = false;

	public void DisplayIntroContent()
	{
		StartCoroutine(scoll(InfoBoard, InfoMoveDis));
		StartCoroutine(scoll(MapCover, MapMoveDis));
		StartCoroutine(scoll(PlayerCover, PlayerMoveDis));
		StartCoroutine(scoll(Meter, MeterMoveDis));

	}

	System.Collections.IEnumerator scoll(RectTransform scrollBody, Vector2 ScrollDistance)
	{
		Vector2 Target = isHide ? Vector2.zero : ScrollDistance;
		while (scrollBody.anchoredPosition != Target)
		{
			yield return new WaitForEndOfFrame();

			// MoveTowards moves at most scrollSpeed per frame and lands exactly on the target,
			// which ends the loop; a 300-unit offset at speed 3 takes 100 frames, and at speed 0
			// the panel never arrives.
			scrollBody.anchoredPosition = Vector2.MoveTowards(scrollBody.anchoredPosition, Target, scrollSpeed);
		}
	}
}
