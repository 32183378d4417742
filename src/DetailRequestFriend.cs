/*
 * Fills a friend-request detail panel with its texts, and shows the OK button only for requests
 * sent to someone else.
 */
using UnityEngine;
using UnityEngine.UI;

public class DetailRequestFriend : MonoBehaviour
{
    [SerializeField] Text Title, Detail, Sender;
    [SerializeField] Button btnOK;
    [SerializeField] Button btnYes;
    [SerializeField] Button btnNo;

    public void SetupContents(string title, string detail, string sender, bool isRequestToOther){
        Title.text = title;
        Detail.text = detail;
        Sender.text = sender;
        btnOK.gameObject.SetActive(isRequestToOther);
    }

    /// <summary>
    /// Hides all three buttons on disable so a reused panel starts with none showing; SetupContents
    /// never turns Yes or No on.
    /// </summary>
    private void OnDisable() {
        btnNo.gameObject.SetActive(false);
        btnYes.gameObject.SetActive(false);
        btnOK.gameObject.SetActive(false);
    }
}
