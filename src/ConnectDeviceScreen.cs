/*
 * Runs the Bluetooth device list on top of the BLEManager singleton. Each time the screen is
 * enabled a scan starts. The list is seeded with the manager's connected devices, a spinner turns,
 * and the scan button stays hidden or disabled until the manager reports the finished scan through
 * OnGetListDevices. Devices found during the scan are appended, and connection status events
 * update the matching entry and pass it back to the manager. One CancellationTokenSource tracks
 * the running scan: a new scan, a clicked device becoming connected, disabling and destroying each
 * cancel it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ArduinoBluetoothAPI;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConnectDeviceScreen : MonoBehaviour
{
    [SerializeField]
    private Button btnFinishScreen;
    [SerializeField]
    private Button btnScan;
    [SerializeField]
    private UIScrollBase deviceScroll;
    [SerializeField]
    private GameObject emptyDevice;
    [SerializeField]
    private GameObject loadingIndicator;
    [SerializeField]
    public CustomPopupScanInfo scanInfoPopup;
    private List<ItemDataBase> lstDeviceData;

    void Start()
    {
        btnFinishScreen.onClick.AddListener(OnFinish);
        btnScan.onClick.AddListener(OnClickScanDevice);

        SingletonMonoBehaviour<BLEManager>.Instance.OnGetListDevices += ShowListDevices;
        SingletonMonoBehaviour<BLEManager>.Instance.OnFoundDevice += AddDevice;
        SingletonMonoBehaviour<BLEManager>.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
    }

    private void OnEnable()
    {
        btnScan.gameObject.SetActive(false);
        Scan();
    }

    void Update()
    {
        if (loadingIndicator.activeSelf)
        {
            // Two full turns per second, scaled by frame time so the speed holds at any frame
            // rate.
            loadingIndicator.transform.Rotate(Vector3.back * 720 * Time.deltaTime);
        }
    }

    private void OnClickScanDevice()
    {
        Scan();
    }

    void Scan()
    {
        loadingIndicator.SetActive(true);
        emptyDevice.SetActive(false);
        btnScan.interactable = false;
        // The list is rebuilt on every scan. Later lookups cast each entry to ConnectedDeviceData,
        // so every entry must be of that type.
        lstDeviceData = new List<ItemDataBase>();
        if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null &&
            SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count > 0)
        {
            foreach (var device in SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices)
            {
                lstDeviceData.Add(device);
            }
        }

        deviceScroll.Initialize(lstDeviceData);
        deviceScroll.OnClickOneScrollItem += OnDeviceClick;
        if (_scanCts != null)
        {
            // A scan already running is cancelled before its token source is replaced.
            _scanCts.Cancel();
            _scanCts = null;
        }

        _scanCts = new CancellationTokenSource();
        SingletonMonoBehaviour<BLEManager>.Instance.ScanBLE(_scanCts.Token);
    }

    void OnDeviceClick(UIScrollItemBase item)
    {
        var device = item as DeviceItem;
        if (_scanCts != null)
        {
            // While a scan runs, the clicked device's connected flag is watched, and its first
            // true value cancels the scan and ends the watch. SingleAssignmentDisposable lets the
            // callback dispose the subscription even when it fires during Subscribe, before
            // Disposable is assigned.
            var subscription = new SingleAssignmentDisposable();
            _isConnnectedPropertyDisposable = subscription;
            subscription.Disposable = device.IsConnnectedProperty.Subscribe(
                value =>
                {
                    if (value && _scanCts != null)
                    {
                        _scanCts.Cancel();
                        _scanCts = null;
                        subscription.Dispose();
                    }
                }).AddTo(this);
        }
    }

    CancellationTokenSource _scanCts = new CancellationTokenSource();
    private System.IDisposable _isConnnectedPropertyDisposable;

    void ShowListDevices(List<BluetoothDevice> devices)
    {
        // An empty result shows the empty marker and a popup. In every case the spinner stops and
        // the scan button comes back enabled.
        emptyDevice.SetActive(devices.Count == 0);
        if (devices.Count == 0)
        {
            UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "デバイスは検出されませんでした。")
                .SetTitle("デバイス設定");
        }
        loadingIndicator.SetActive(false);
        btnScan.gameObject.SetActive(true);
        btnScan.interactable = true;
    }

    void AddDevice(BluetoothDevice device)
    {
        Debug.LogError(
            $"AddDevice:{device.GenericCategory}, Name: {device.DeviceName}, {device.DeviceID}, {device.Appearance}, {device.Rssi}");
         // A connected device is already listed from the start of the scan.
         if (lstDeviceData.Exists(d => ((ConnectedDeviceData)d).deviceName == device.DeviceName)) return;
         var deviceData = new ConnectedDeviceData(device.DeviceName,device.Category, device.GenericCategory,device.DeviceAddress);
         lstDeviceData.Add(deviceData);
         deviceScroll.AddItem(deviceData);
    }

    private void OnDeviceSelected(int index)
    {
    }
    

    void OnGetConnectionStatus(string deviceName, int status)
    {
        Debug.LogError($"OnGetConnectionStatus: {deviceName}, {status}");
        // Matches on device name and updates only the first entry with that name.
        foreach (var dataDevice in lstDeviceData)
        {
            if (((ConnectedDeviceData) dataDevice).deviceName.Equals(deviceName))
            {
                (dataDevice as ConnectedDeviceData).isConnected = status;
                SingletonMonoBehaviour<BLEManager>.Instance.AddOrRemoveConnectedDevice(
                    (ConnectedDeviceData) dataDevice, status);
                break;
            }
        }
    }

    public void OnFinish()
    {
        gameObject.SetActive(false);
        // The home screen opens only when a ScreenManager exists.
        if (SingletonMonoBehaviour<ScreenManager>.Instance != null)
        {
            SingletonMonoBehaviour<ScreenManager>.Instance.OpenHomeScreen(true);
        }
    }

    public void OnClickDemo()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = true;
        SceneManager.LoadScene("Game");
    }

    void OnDisable()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
            _scanCts = null;
            // The native scan is stopped only while the token source is still set, that is, when
            // no connection has already ended the scan.
            ArduinoBluetoothAPI.Impl.StopDeviceScan();
        }
    }

    public void OnDestroy()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
            _scanCts = null;
        }

        // Unsubscribing stops the long-lived BLEManager from calling handlers on this destroyed
        // screen. When the program ends the manager may go first.
        if (SingletonMonoBehaviour<BLEManager>.Instance == null) return;
        SingletonMonoBehaviour<BLEManager>.Instance.OnGetListDevices -= ShowListDevices;
        SingletonMonoBehaviour<BLEManager>.Instance.OnFoundDevice -= AddDevice;
        SingletonMonoBehaviour<BLEManager>.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
    }
}
