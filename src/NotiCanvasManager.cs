/*
 * Slides a notification board toward a shown or hidden anchored position, one step per frame. Each
 * call stops any running slide first, so the latest request wins, and isHide overrides both
 * targets with the origin.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class NotiCanvasManager : MonoBehaviour {

 
		public float				scrollSpeed = 3f;
		[SerializeField]
		private GameObject			BGTrans;
		[SerializeField]
		private RectTransform		NotiBoard;
		[SerializeField]
		private Vector2				NotiMoveDis;
		[SerializeField]
		private Vector2				NotiHideDis;
		public	bool				isHide;

		public void DisplayNotiContent ()
		{
			StopAllCoroutines ();
			StartCoroutine (scoll(NotiBoard, NotiMoveDis));
		}
	
		public void HideNotiContent ()
		{
			StopAllCoroutines ();
			StartCoroutine (scoll(NotiBoard, NotiHideDis));		
		}

		private IEnumerator scoll (RectTransform scrollBody, Vector2 ScrollDistance) {
		
		// The background is turned off at the start of every slide, in either direction.
		BGTrans.SetActive (false);
		Vector2 Target = isHide ? Vector2.zero :ScrollDistance;

		// MoveTowards moves at most scrollSpeed units per frame and lands exactly on the target,
		// so the equality test ends the loop; 300 units at speed 3 take 100 frames.
		while (scrollBody.anchoredPosition != Target) {

			yield return new WaitForEndOfFrame ();
			scrollBody.anchoredPosition = Vector2.MoveTowards (scrollBody.anchoredPosition, Target, scrollSpeed);
		}

	}
}
