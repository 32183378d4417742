/*
 * Popup flow for a sound data download. ShowNeedUpdateSound shows the prompt and background, and
 * btnUpdate swaps the prompt for the download panel. UpdateProcess moves the slider and percent
 * label. Hide shows 100%, then closes the panel and background half a second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UpdateSound : MonoBehaviour
{
    [SerializeField] private GameObject container;
    [SerializeField] private GameObject downloadPanel;
    [SerializeField] private Slider progressSlider;
    [SerializeField] private Image imgBackGround;
    [SerializeField] private Text txtProgress;
    [SerializeField] public Button btnUpdate;

    void Start()
    {
        btnUpdate.onClick.AddListener(() =>
        {
            container.SetActive(false);
            downloadPanel.SetActive(true);
        });
    }

    public void UpdateProcess(float value)
    {
        this.progressSlider.value = value;
        // The text is taken from the slider after it clamps the value; with a 0 to 1 slider, 0.456
        // shows "45%" and 0.999 shows "99%" because of flooring.
        this.txtProgress.text = string.Format("{0}%", Mathf.FloorToInt(this.progressSlider.value * 100));
    }

    public void ShowNeedUpdateSound()
    {
        container.SetActive(true);
        imgBackGround.enabled = true;
    }

    public void Hide()
    {
        StartCoroutine(HidePopupDownload());
    }

    IEnumerator HidePopupDownload()
    {
        this.txtProgress.text = "100%";
        this.progressSlider.value = 1;
        // WaitForSeconds uses scaled time, so the panel stays open while Time.timeScale is 0.
        yield return new WaitForSeconds(0.5f);
        downloadPanel.SetActive(false);
        imgBackGround.enabled = false;
    }
}
