/*
 * Fills an event card for RuntimeData.curentFocusCourse and manages one register button.
 * SetupEvent shows the image and name and starts a per-second countdown to the start date. Without
 * waiting, it also fetches the user's registered events and the reserved count to pick the
 * button's label and action. A successful register or cancel call swaps the label and listener and
 * reloads the count. The button is disabled when the course is full for an unregistered user at
 * setup, or when the countdown ends.
 */
using System.Collections;
using System.Collections.Generic;
using static Networking.Api;
using UnityEngine;
using UnityEngine.UI;
using UniRx.Async;



public class UIItemEventSlide : MonoBehaviour
{
    [SerializeField]
    private LoadOnlineImageToCanvas EventImage;

    [SerializeField]
    private GameObject Info;


    [SerializeField]
    private Text PlayerCount;

    [SerializeField]
    private Text TimeRemain;

    [SerializeField]
    private Button btnRegister;


    [SerializeField]
    private Text EventName;

    /// <summary>
    /// Last reserved count read from the server; CheckData compares it with the course's
    /// reservedPlayerNumber.
    /// </summary>
    int playerCount;
    bool isRegistered;
   
    public void SetupEvent()
    {
        EventImage.gameObject.SetActive(true);
        Info.SetActive(true);
        updateRegisteredEvent().Forget();
        EventImage.SetImage(RuntimeData.curentFocusCourse.imageUrl);
        EventName.text = RuntimeData.curentFocusCourse.name;
        StartCoroutine(CountdownTime(RuntimeData.curentFocusCourse.startDate));
    }

    protected virtual async UniTask GetReserved()
    {
        var count = await Courses.GetReservedCount(RuntimeData.curentFocusCourse.id);
        playerCount = count;
        // With 12 reserved out of 20 the text becomes 12/20人, with the count wrapped in a size 27
        // rich-text tag.
        PlayerCount.text = string.Format(" <size=27>{0}</size>/{1}人", playerCount, RuntimeData.curentFocusCourse.reservedPlayerNumber);
    }

    void CheckData()
    {
        // Registration is closed once the reserved count reaches the course's player limit, and
        // stays closed once the countdown has closed it.
        btnRegister.interactable = btnRegister.interactable && !(playerCount >= RuntimeData.curentFocusCourse.reservedPlayerNumber);
    }

    protected virtual async UniTask updateRegisteredEvent()
    {
        var infos = await Networking.Api.Event.GetRegisteredEvents();
        // A null reply leaves isRegistered and RuntimeData.registeredEvents as they were.
        if (infos != null)
        {
            RuntimeData.registeredEvents = infos;
            isRegistered = HasRegistered(infos);
        }
        await GetReserved();
        // Only unregistered users are blocked by a full course, so a registered user can still
        // cancel.
        if (!isRegistered)
        {

            CheckData();
        }
        btnRegister.GetComponentInChildren<Text>().text = !isRegistered ? "参加する" : "やめる";
        if (isRegistered)
        {
            btnRegister.onClick.AddListener(() =>
           {
               CancelRegister().Forget();
           });
        }
        else
        {
            btnRegister.onClick.AddListener(() =>
           {
               RegisterEvent().Forget();
           });
        }
    }

    bool HasRegistered(Course[] infos)
    {
        // The user counts as registered if any returned course has the focused course's id.
        foreach (Course c in infos)
        {
            if (c.id == RuntimeData.curentFocusCourse.id)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Remaining time runs to the start, date included: a start at 10:30:00 the next day with a
    /// current time of 09:00:00 gives 91800 s. The display shows only the largest whole unit:
    /// hours, then minutes, then seconds.
    /// </summary>
    IEnumerator CountdownTime(string Time)
    {
        var devideTime = WorldTimeAPI.Instance.GetCurrentDateTime().ToUniversalTime();
        var resetTime = WorldTimeAPI.Instance.ParseDateTime(Time);
        var totalSecond = (int)(resetTime - devideTime).TotalSeconds;

        // The count drops before each one-second wait, so the first update, one second in, shows
        // the total minus one. From 3601 s it shows 1時, then 3599 s shows 59分, and the last pass
        // shows 0秒.
        while (totalSecond > 0)
        {
            totalSecond--;
            yield return new WaitForSeconds(1);
            if (totalSecond / 3600 > 0)
            {
                TimeRemain.text = string.Format(" <size=27>{0}</size>時", totalSecond / 3600);
            }
            else if (totalSecond / 60 > 0)
            {
                TimeRemain.text = string.Format(" <size=27>{0}</size>分", (totalSecond / 60));
            }
            else
            {
                TimeRemain.text = string.Format(" <size=27>{0}</size>秒", (totalSecond));
            }

        }
        // The button is disabled when the countdown reaches zero, or at once if the start has
        // already passed.
        btnRegister.interactable = false;
    }

    async UniTask RegisterEvent()
    {
        var res = await Networking.Api.Event.RegisterEvent(new PostRegisterCourseRequest.PostObject { CourseId = RuntimeData.curentFocusCourse.id });
        // Item1 is the success flag. Clearing the listeners first means the button runs only
        // CancelRegister afterwards. On failure the label and listener stay unchanged.
        if (res.Item1)
        {
            btnRegister.GetComponentInChildren<Text>().text = "やめる";
            btnRegister.onClick.RemoveAllListeners();
            btnRegister.onClick.AddListener(() =>
           {
               CancelRegister().Forget();
           });
            Debug.Log("Register Successfully");
            await GetReserved();
        }
        else
        {
            Debug.Log("Register Failed");
        }
    }
    async UniTask CancelRegister()
    {
        var res = await Networking.Api.Event.CancelRegisterEvent(new PostRegisterCourseRequest.PostObject { CourseId = RuntimeData.curentFocusCourse.id });
        // Mirrors RegisterEvent: on success the button goes back to registering and the count is
        // reloaded.
        if (res.Item1)
        {
            btnRegister.GetComponentInChildren<Text>().text = "参加する";
            btnRegister.onClick.RemoveAllListeners();
            btnRegister.onClick.AddListener(() =>
           {
               RegisterEvent().Forget();
           });
            Debug.Log("Cancel Register Successfully");
            await GetReserved();
        }
        else
        {
            Debug.Log("Cancel Register Failed");
        }
    }

}
