/*
 * Shows download progress from 0 to 1 as a slider and a percent label, and switches the status and
 * back-button texts at the two ends. Enabling the object resets the progress to 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/**
 * Description: Script quản lý loading status download data
 */
public class LoadingDataView : MonoBehaviour
{
  [SerializeField] Text percentText;
  [SerializeField] Text statusText;
  [SerializeField] public Button btnBack;
  [SerializeField] Slider process;
  bool downloadCompleteRuntime = false;
  float full_width = 0;

  public event Action OnSuccessDownloaded;

  void OnEnable()
  {
    downloadCompleteRuntime = false;
    UpdateProcess(0);
  }

  void Start()
  {
    Debug.Log(full_width);
  }

  public void UpdateProcess(float value)
  {
    // The percent is truncated, so 0.996 shows as 99%.
    percentText.text = string.Format("{0}%", (int)(100 * value));
    process.value = value;

    // Only an exact 1 counts as done, and each such call raises OnSuccessDownloaded again.
    if (value == 1)
    {
      statusText.text = StringManager.DOWNLOAD_SUCCESS;
      btnBack.GetComponentInChildren<Text>().text = StringManager.SUCCESS;
      downloadCompleteRuntime = true;
      OnSuccessDownloaded?.Invoke();
    }
    else if (value == 0)
    {
      statusText.text = StringManager.DOWNLOADING;
      btnBack.GetComponentInChildren<Text>().text = StringManager.CANCEL_DOWNLOAD;
    }
  }

  public void ChangeStatus(string status, bool isShowPercent)
  {
    statusText.text = status;
    percentText.gameObject.SetActive(isShowPercent);
  }
}
