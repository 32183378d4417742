/*
 * Runs the star-rating popup: tapping a star picks a score, low scores just close the panel, and
 * the fourth star or higher opens the app's store page and switches to the thanks view. Each time
 * the panel is enabled it shows every star, then a 0.2 s coroutine hides them and allows clicks,
 * so taps made before that are ignored. A rating is stored per RatePos through FileUtils and read
 * back by IsRate.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PanelAppRating : MonoBehaviour
{
    [SerializeField] private Button[] listButtonStar;
    [SerializeField] private Image[] listImageStar;
    [SerializeField] private Button buttonRate;
    [SerializeField] private Button buttonLater;
    [SerializeField] private Button buttonThanks;

    [SerializeField] private GameObject popupThanks;
    [SerializeField] private GameObject popupRate;

    private bool activeClick;
    private int currentIndex;

    public int RatePos { get; set; }

    void Start()
    {
        // Sets timeScale to 1 so the scaled WaitForSeconds in OnCompleteEffect still ends if
        // timeScale was 0.
        Time.timeScale = 1f;
        buttonThanks.onClick.AddListener(() => { gameObject.SetActive(false); });
        buttonRate.onClick.AddListener(Rate);
        buttonRate.interactable = false;
        buttonLater.onClick.AddListener(Later);

        for (int i = 0; i < listButtonStar.Length; i++)
        {
            // The loop variable is copied so each lambda keeps its own star index.
            int index = i;
            listButtonStar[index].onClick.AddListener(() => { ItemClick(index); });
        }
    }

    private void OnEnable()
    {
        for (int i = 0; i < listImageStar.Length; i++)
        {
            listImageStar[i].gameObject.SetActive(true);
        }

        StartCoroutine("OnCompleteEffect");
    }

    private void Rate()
    {
        // Indexes start at zero, so values under 3 mean fewer than four stars; these close the
        // panel without opening the store.
        if (currentIndex < 3)
        {
            gameObject.SetActive(false);
            return;
        }

        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.identifier);
        popupThanks.SetActive(true);
        popupRate.SetActive(false);
        // This is the only write of the key, "Rate_" plus RatePos, and IsRate reads the same key.
        FileUtils.SetBool("Rate_" + RatePos.ToString(), true);
    }

    public static bool IsRate(int ratePos)
    {
        return FileUtils.GetBool("Rate_" + ratePos.ToString());
    }

    private void Later()
    {
        gameObject.SetActive(false);
    }

    private void ItemClick(int index)
    {
        if (!activeClick)
        {
            return;
        }

        buttonRate.interactable = true;
        currentIndex = index;
        // Picking star index 3 or higher rates at once, before any star images are redrawn.
        if (currentIndex >= 3)
        {
            Rate();
            return;
        }

        HideAll();
        for (int i = 0; i <= index; i++)
        {
            listImageStar[i].gameObject.SetActive(true);
        }
    }

    private void HideAll()
    {
        for (int i = 0; i < listImageStar.Length; i++)
        {
            listImageStar[i].gameObject.SetActive(false);
        }
    }

    private IEnumerator OnCompleteEffect()
    {
        yield return new WaitForSeconds(0.2f);
        activeClick = true;
        HideAll();
    }
}
