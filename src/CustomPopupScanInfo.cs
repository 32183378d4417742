/*
 * Sets the name label to the given text and makes the popup visible.
 */
using Galvivio;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class CustomPopupScanInfo : MonoBehaviour
{
    [SerializeField]
    Text txtName;
    public void Show(string strName)
    {
        txtName.text = strName;
        gameObject.SetActive(true);
    }
}
