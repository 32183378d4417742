/*
 * Shows a Bluetooth device list for testing, built on the BLEManager singleton. ShowListDevices
 * rebuilds the whole list whenever the manager reports devices: first the manager's connected
 * devices, then each reported device. A null list therefore shows only the connected ones, which
 * is what Start does before any scan. The scan button cancels and disposes any running scan before
 * starting a new one. Connection status events update the first entry with the matching name and
 * pass it to the manager.
 */
using System.Collections.Generic;
using System.Threading;
using ArduinoBluetoothAPI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ConnectDeviceScreenForTest : MonoBehaviour
{
    [SerializeField] private Button btnBackScreen;
    [SerializeField] private Button btnScan;
    [SerializeField] private UIScrollBase deviceScroll;
    private List<ItemDataBase> lstDeviceData;

    void Start()
    {
        btnBackScreen.onClick.AddListener(OnClickBack);
        btnScan.onClick.AddListener(OnClickScanDevice);
        SingletonMonoBehaviour<BLEManager>.Instance.OnGetListDevices += ShowListDevices;
        SingletonMonoBehaviour<BLEManager>.Instance.OnGetConnectionStatus += OnGetConnectionStatus;
        ShowListDevices(null);
    }

    void OnEnable()
    {
    }

    void Update()
    {
    }

    private void OnClickScanDevice()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            // The old source is cancelled and disposed before it is replaced, so each scan owns a
            // fresh token.
            _scanCts.Dispose();
        }

        _scanCts = new CancellationTokenSource();
        SingletonMonoBehaviour<BLEManager>.Instance.ScanBLE(_scanCts.Token);
    }

    CancellationTokenSource _scanCts = new CancellationTokenSource();


    void ShowListDevices(List<BluetoothDevice> devices)
    {
        lstDeviceData = new List<ItemDataBase>();
        if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count > 0)
        {
            foreach (var device in SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices)
            {
                lstDeviceData.Add(new ConnectedDeviceData(device.deviceName,device.Category, device.GenericCategory,device.deviceAddress,2));
            }
        }
        if (devices != null)
        {
            
            foreach (var device in devices)
            {
                lstDeviceData.Add(new ConnectedDeviceData(device.DeviceName,device.Category,device.GenericCategory,device.DeviceAddress));
            }
        }
        // Initialize replaces the whole scroll content with the rebuilt list on every report.
        deviceScroll.Initialize(lstDeviceData);
    }

    private void OnDeviceSelected(int index)
    {
    }
    

    void OnGetConnectionStatus(string deviceName, int status)
    {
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

    private void OnClickBack()
    {
        gameObject.SetActive(false);
    }

    public void OnClickDemo()
    {
        SingletonMonoBehaviour<BLEManager>.Instance.IsDemo = true;
        // Demo mode is flagged on the manager before the scene named GameScene loads.
        SceneManager.LoadScene("GameScene");
    }

    void OnDisable()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
            // Clearing the field here lets a later OnDestroy skip a second cancel and dispose.
            _scanCts = null;
        }
    }

    public void OnDestroy()
    {
        if (_scanCts != null)
        {
            _scanCts.Cancel();
            _scanCts.Dispose();
        }

        SingletonMonoBehaviour<BLEManager>.Instance.OnGetListDevices -= ShowListDevices;
        SingletonMonoBehaviour<BLEManager>.Instance.OnGetConnectionStatus -= OnGetConnectionStatus;
    }
}
