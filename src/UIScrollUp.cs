using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UIScrollUp : MonoBehaviour {

	[SerializeField]
	private float ScrollDistance;

	[SerializeField]
	private float ScrollSpeed;

	[SerializeField]
	private RectTransform ScrollBox;

	[SerializeField]
	private RectTransform ImageArrow;

	[SerializeField]
	private Button ScrollBtn;

	private bool isShow = true;

	void Awake()
	{
		ScrollBtn.onClick.AddListener(OnScrollBtnClick);
	}

	private void OnScrollBtnClick()
	{
		Debug.Log("OnScrollBtnClick");
		// The arrow points up while shown and down while hidden; the scroll target is read from
		// the state before the flip below. A scroll still running is stopped first.
		StopAllCoroutines();
		if (isShow)
		{
			ImageArrow.localEulerAngles = Vector3.forward * 0;
			StartCoroutine(Scroll());
		}
		else
		{
			ImageArrow.localEulerAngles = Vector3.forward * -180;
			StartCoroutine(Scroll());
		}
		// Flipped after StartCoroutine has returned, but Scroll reads isShow only after its first
		// line runs, which happens synchronously, so it sees the old value: shown scrolls up by
		// ScrollDistance, hidden scrolls back to zero.
		isShow = !isShow;
	}

	private IEnumerator Scroll()
	{
		Vector2 Target = isShow ? Vector2.up * this.ScrollDistance : Vector2.zero;
		// Moves at most ScrollSpeed units per frame, e.g. 300 units at speed 20 takes 15 frames.
		while(!Mathf.Approximately(ScrollBox.anchoredPosition.y, Target.y))
		{
			yield return new WaitForEndOfFrame();
			ScrollBox.anchoredPosition = Vector2.MoveTowards(ScrollBox.anchoredPosition, Target, ScrollSpeed);
		}
	}
}
