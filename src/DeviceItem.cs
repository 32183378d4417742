/*
 * Renders one Bluetooth device row in a scroll list and drives its connect button. SetData labels
 * the row and binds a click that connects or disconnects through BLEManager, depending on the
 * row's current status. Update polls that status each frame and, when it changes, restyles the
 * button via UpdateDeviceStatus. A change from checking to connected also shows the scan info
 * popup and sets IsConnnectedProperty to true.
 */
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeviceItem : UIScrollItemBase
{
    public IReadOnlyReactiveProperty<bool> IsConnnectedProperty => _isConnnectedProperty;
    [SerializeField] Image connectButtonBG;
    [SerializeField] Text text;
    [SerializeField] Sprite spriteBtnYellow;
    [SerializeField] Sprite spriteBtnRed;
    [SerializeField] Sprite spriteBtnGreen;
    /// <summary>
    /// The last status applied to the button; Update compares against it so the button is restyled
    /// only on a change.
    /// </summary>
    private int oldStatus = 0;
    IReactiveProperty<bool> _isConnnectedProperty = new ReactiveProperty<bool>();

    public override void SetData(ItemDataBase data, int index)
    {
        base.SetData(data, index);
        // Unity's bool check on btnClick skips all setup when the button from the base class is
        // missing or destroyed.
        if (btnClick)
        {
            var deviceData = (ConnectedDeviceData)data;
            var name = deviceData.Category + ": " + deviceData.deviceName;
            text.text = name;
            connectButtonBG.sprite = ((ConnectedDeviceData)CurrentData).isConnected == (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CONNECTED ? spriteBtnGreen : spriteBtnYellow;
            // Clearing first keeps a reused row from stacking one click handler per SetData call.
            btnClick.onClick.RemoveAllListeners();
            btnClick.onClick.AddListener(() =>
            {
                switch (((ConnectedDeviceData)CurrentData).isConnected)
                {
                    // Not connected and checking both start a connect, and red marks the attempt
                    // as in progress until Update sees the new status.
                    case (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_NOT_CONNECT:
                    case (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CHECKING:
                        SingletonMonoBehaviour<BLEManager>.Instance.ConnectDevice(deviceData.deviceName);
                        connectButtonBG.sprite = spriteBtnRed;
                        break;
                    case (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CONNECTED:
                        SingletonMonoBehaviour<BLEManager>.Instance.DisconnectDevice(deviceData.deviceName);
                        ((ConnectedDeviceData)CurrentData).isConnected = (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_NOT_CONNECT;
                        // The removed device reports no status change, so the row leaves the connected list itself.
                        SingletonMonoBehaviour<BLEManager>.Instance.AddOrRemoveConnectedDevice((ConnectedDeviceData)CurrentData, (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_NOT_CONNECT);
                        connectButtonBG.sprite = spriteBtnYellow;
                        break;
                    default:
                        break;
                }
            });
        }
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    void Update()
    {
        if (CurrentData != null && ((ConnectedDeviceData)CurrentData).isConnected != oldStatus)
        {
            if (oldStatus == (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CHECKING &&
                        ((ConnectedDeviceData)CurrentData).isConnected == (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CONNECTED)
            {
                // Finds ConnectDeviceScreen under this hierarchy's root and shows its popup with
                // the row label, which has the form "Category: deviceName".
                transform.root.GetComponentInChildren<ConnectDeviceScreen>().scanInfoPopup.Show(text.text);
                _isConnnectedProperty.Value = true;
            }

            UpdateDeviceStatus(((ConnectedDeviceData)CurrentData).isConnected);
            oldStatus = ((ConnectedDeviceData)CurrentData).isConnected;
        }
    }

    /// <summary>
    /// Green with 接続済 when connected, yellow with 接続 when not, red with 接続中 while checking; any
    /// other value leaves the button unchanged.
    /// </summary>
    public void UpdateDeviceStatus(int status)
    {
        if (status == (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CONNECTED)
        {
            connectButtonBG.sprite = spriteBtnGreen;
            btnClick.GetComponentInChildren<Text>().text = "接続済";
        }
        else if (status == (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_NOT_CONNECT)
        {
            connectButtonBG.sprite = spriteBtnYellow;
            btnClick.GetComponentInChildren<Text>().text = "接続";
        }
        else if (status == (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_CHECKING)
        {
            connectButtonBG.sprite = spriteBtnRed;
            btnClick.GetComponentInChildren<Text>().text = "接続中";
        }
    }
}
