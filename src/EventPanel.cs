/*
 * Drives a home banner carousel that shows either online images or a set of local advert sprites.
 * On start it fetches the online image list without waiting for it, cloning the first image box
 * once per extra entry, and uses the local adverts when the fetch returns no entries. The next and
 * previous buttons move the shared index numImg through whichever source is in use and hide the
 * button at each end. Both handlers read list, which is assigned only after the fetch in getImage
 * completes. GetTodayEvents collects the events that start later today.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Networking;
using System.Linq;
using Cysharp.Threading.Tasks;

public class EventPanel : MonoBehaviour
{
    Course[] TodayEvents;
    [SerializeField] private List<Sprite> listAdvert;
    [SerializeField] private Button btnNext;
    [SerializeField] private Button btnPrev;
    [SerializeField] private Image imgCurrent;
    [SerializeField] private Image imgHolder;
    [SerializeField] List<LoadOnlineImageToCanvas> imgBoxs;
    /// <summary>
    /// Index of the image being shown; both button handlers share it, and it indexes imgBoxs or
    /// listAdvert depending on the source.
    /// </summary>
    private int numImg;
    public ImageHome[] list;
    void Start()
    {
        // Started without awaiting, so the lines below run before the image list arrives and show
        // the first local advert in the meantime.
        getImage().Forget();

        numImg = 0;
        imgCurrent.sprite = listAdvert[numImg];

        btnNext.onClick.AddListener(()=> 
        {
            imgBoxs[numImg].gameObject.SetActive(false);
            numImg++;
            // The end limit follows the source shown: the local adverts when there are no online
            // images, otherwise the online list.
            if (list.Length == 0 ? numImg >= listAdvert.Count - 1 : numImg >= (list.Length - 1))
            {
                btnNext.gameObject.SetActive(false);
            }
            if(numImg > 0) btnPrev.gameObject.SetActive(true);

            if(list.Length == 0) imgCurrent.sprite = listAdvert[numImg];
            else imgBoxs[numImg].gameObject.SetActive(true);
        });

        btnPrev.onClick.AddListener(()=> {
            imgBoxs[numImg].gameObject.SetActive(false);
            numImg--;
            if (numImg <= 0)
            {
                btnPrev.gameObject.SetActive(false);
            }
            // Shows next again once the index drops below the last position, using the same limit
            // as the next handler.
            if (list.Length == 0 ? numImg < listAdvert.Count - 1 : numImg < (list.Length - 1))
            {
                btnNext.gameObject.SetActive(true);
            }

            if (list.Length == 0) imgCurrent.sprite = listAdvert[numImg];
            else imgBoxs[numImg].gameObject.SetActive(true);
        });
    }

    public async UniTask getImage()
    {
        await Api.ImageH.GetImageHomeList();

        list = RuntimeData.imageHomes;
        Debug.Log("ABC"+RuntimeData.imageHomes.Length);

        // Entry 0 uses the serialized box; each later entry gets a clone under the same parent,
        // created hidden so that only the first is visible.
        if(list.Length != 0)
        {
            imgHolder.enabled = true;
            for (int j = 0; j < list.Length; j++)
            {
                if (j > 0)
                {
                    imgBoxs.Add(GameObject.Instantiate(imgBoxs[0].gameObject, imgBoxs[0].transform.parent).GetComponent<LoadOnlineImageToCanvas>());
                    imgBoxs[j].gameObject.SetActive(false);
                }
                // Each box gets its entry's link and image url.
                imgBoxs[j].SetUpLink(list[j].link);
                imgBoxs[j].SetImage(list[j].url);
            }
            // The local advert image is hidden once online images exist.
            imgCurrent.gameObject.SetActive(false);
        }
        else
        {
            imgHolder.enabled = false;
        }

        // Zero or one image needs no navigation; otherwise the carousel starts on the first image
        // with only next visible.
        if(list.Length <= 1)
        {
            btnNext.gameObject.SetActive(false);
            btnPrev.gameObject.SetActive(false);
        }
        else
        {
            btnNext.gameObject.SetActive(true);
            btnPrev.gameObject.SetActive(false);
        }
    }

    public void InitPanel()
    {
    }

    public void HideNextBtn()
    {
    }

    private void Update()
    {
    }

    /// <summary>
    /// Keeps events whose start falls on today's date and is strictly later than now by hour, then
    /// minute, then second; the result replaces TodayEvents.
    /// </summary>
    private void GetTodayEvents()
    {
        List<Course> today = new List<Course>();

        if (RuntimeData.eventInfos != null)
        {
            foreach (var events in RuntimeData.eventInfos)
            {
                // The current time is converted to UTC before it is compared with each parsed
                // start date.
                var datenow = WorldTimeAPI.Instance.GetCurrentDateTime().ToUniversalTime();
                var dateEvt = WorldTimeAPI.Instance.ParseDateTime(events.startDate);

                // Because the last check is strictly less-than, an event starting in the same
                // second as now is excluded.
                if (datenow.Day == dateEvt.Day && datenow.Month == dateEvt.Month && datenow.Year == dateEvt.Year)
                {
                    if (datenow.Hour < dateEvt.Hour)
                    {
                        today.Add(events);
                    }
                    else if (datenow.Hour == dateEvt.Hour)
                    {
                        if (datenow.Minute < dateEvt.Minute)
                        {
                            today.Add(events);
                        }
                        else if (datenow.Minute == dateEvt.Minute)
                        {
                            if (datenow.Second < dateEvt.Second)
                            {
                                today.Add(events);
                            }
                        }
                    }
                }
            }
        }

        TodayEvents = today.ToArray();
    }
}
