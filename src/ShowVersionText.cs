/*
 * Shows "Ver. " followed by the version saved under "version" in PlayerPrefs, or
 * Application.version when none is saved.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShowVersionText : MonoBehaviour
{
    void Start()
    {
        UpdateVersion();
    }

    public void UpdateVersion()
    {
        this.GetComponent<Text>().text = "Ver. " + PlayerPrefs.GetString("version", Application.version);
    }
}
