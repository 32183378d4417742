/*
 * Shows the app-rating panel once enough time ticks have passed, and at most twice over the stored
 * lifetime count. While the component is enabled, TickUpdate counts ticks and raises
 * IsCanShowRate. Callers then call CheckShowRatePopup, which opens the panel and increases the
 * persisted show count.
 */
using UnityEngine;

public class CheckCanShowPopupRate : SingletonMonoBehaviour<CheckCanShowPopupRate>
{
    private const string keyRating = "key_rate_count";

    [SerializeField] private GameObject panelAppRating;
    public bool IsCanShowRate { get; set; }
    private int maxTimeToShowRate = 240;
    private int countTime;
    private bool canCount = true;

    private int CountRating
    {
        // The count is read and written through FileUtils, so it survives restarts, and every
        // write is saved at once.
        get => FileUtils.GetInt(keyRating, 0);
        set
        {
            FileUtils.SetInt(keyRating, value);
            FileUtils.Save();
        }
    }

    public void CheckShowRatePopup()
    {
        if (IsCanShowRate)
        {
            Debug.Log("Show Rate Popup");
            panelAppRating.gameObject.SetActive(true);
            CountRating += 1;
            IsCanShowRate = false;
        }
    }

    private void OnEnable()
    {
        TimeLoopController.OnTickUpdate += TickUpdate;
    }

    private void OnDisable()
    {
        TimeLoopController.OnTickUpdate -= TickUpdate;
    }

    private void Start()
    {
        countTime = 0;
    }

    private void TickUpdate()
    {
        if (!canCount) return;
        // Once two shows are stored, ticks stop counting for good. canCount also stops further
        // counting after the flag is first raised in this instance.
        if (CountRating >= 2) return;
        countTime += 1;

        if (countTime >= maxTimeToShowRate)
        {
            IsCanShowRate = true;
            canCount = false;
        }
    }
}
