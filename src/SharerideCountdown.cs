/*
 * Shows a countdown to the next share ride for premium users. For other users, or when the feature
 * flag is off, OnEnable shows a cover button instead. With the feature on, that cover opens a
 * subscription offer. For premium users, OnEnable hides the cover and starts GetRemainTime, which
 * fetches the nearest ride and sets timeToWait. Update then counts timeToWait down each frame and
 * writes it to the label, hiding the countdown button once it drops below zero.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx.Async;
using static Networking.Api;
using UniRx;
using System;

public class SharerideCountdown : MonoBehaviour
{
    [SerializeField] private Text countdownText;
    [SerializeField] Button btnCountdown;
    [SerializeField] Button btnShareRideHider;

    TimeSpan span;
    /// <summary>
    /// Stays 0 until the fetch finishes, so the first Update drops it below zero and the next one
    /// hides the button; the fetch later sets it and shows the button again.
    /// </summary>
    float timeToWait;
    float secondsLeft;

    private void OnEnable()
    {
        if (!SoundManager.ENABLE_FEATURE)
        {
            btnShareRideHider.gameObject.SetActive(true);
            return;
        }

        // Removing before adding keeps a single handler when the object is enabled repeatedly.
        btnShareRideHider.onClick.RemoveListener(UnlockShareRide);
        btnShareRideHider.onClick.AddListener(UnlockShareRide);
        if (RuntimeData.isPremium)
        {
            btnShareRideHider.gameObject.SetActive(false);
            GetRemainTime().Forget();
        }
        else
        {
            btnShareRideHider.gameObject.SetActive(true);
        }
    }

    DateTime sampletime = new DateTime(2023, 9, 8, 12, 0, 0); // sampletime for testing

    async UniTask GetRemainTime()
    {
        ShareRideCourse[] shareRideCourses = await Courses.GetNearestShareRide();
        // If no ride comes back, the target stays at now, which is not in the future, so
        // timeToWait becomes -1 and the countdown stays hidden.
        DateTime targetTime = DateTime.UtcNow; // set a default datetime

        if (shareRideCourses != null && shareRideCourses.Length > 0)
        {
            // standardize datetime format
            targetTime = DateTime.ParseExact(shareRideCourses[0].startAt, "yyyy-MM-ddTHH:mm:ss.fffZ", null, System.Globalization.DateTimeStyles.RoundtripKind);
            Debug.Log("nearest time is: " + targetTime.ToString());
            Debug.Log("now is: " + DateTime.Now.ToUniversalTime().ToString());
        }

        if (targetTime > DateTime.Now.ToUniversalTime())
        {
            span = targetTime - DateTime.Now.ToUniversalTime();
            Debug.Log("time span: " + ((float)span.TotalSeconds).ToString());
            timeToWait = (float)span.TotalSeconds;
            btnCountdown.gameObject.SetActive(true);
        }
        else
        {
            timeToWait = -1;
        }
    }

    private void Update()
    {
        if (Ready())
        {
            OnEnd();
            return;
        }

        timeToWait -= Time.deltaTime;
        secondsLeft = timeToWait;
        string timeText = "シェアライド予約中     ";

        // Hours appear only above one hour, and minutes are taken after removing whole hours, so
        // 3725 s shows "1:02:05" and 125 s shows "02:05".
        if (secondsLeft > 3600)
        {
            timeText += (((int)secondsLeft / 3600).ToString()) + ":";
        }
        secondsLeft -= ((int)secondsLeft / 3600) * 3600;
        timeText += (((int)secondsLeft / 60).ToString("00")) + ":";
        timeText += ((int)secondsLeft % 60).ToString("00");

        countdownText.text = timeText;
    }

    private bool Ready()
    {
        if (timeToWait < 0)
        {
            // timer has reached 00:00
            return true;
        }
        else
        {
            return false;
        }
    }

    private void OnEnd()
    {
        btnCountdown.gameObject.SetActive(false);
    }
    
    private void UnlockShareRide()
    {
        // Confirming the popup buys the first entry in subscriptionPlans, and the purchase
        // callback does nothing here.
        UIPopupManager.CreatePopupByName<UIPopupYesNo>("PopupYesNo", "サブスクリプション購入により、Live映像・全ての動画の閲覧および全てのコースのライドが可能となります。購入しますか？", () =>
        {
             IAPManager.Instance.BuySubscription(RuntimeData.subscriptionPlans[0], subscriptionId =>
            {
            });
        }).SetTitle("課金\u3000¥ 1,000円/月（サブスク）");
    }
}
