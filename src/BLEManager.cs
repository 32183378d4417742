/*
 * Scans for Bluetooth fitness devices and connects or disconnects them through
 * BluetoothDevicesManager. Once a second it polls their JSON data into cached readings, which the
 * getters turn into speed, cadence, heart rate and power. Start creates the manager and starts
 * both its handler coroutine and the polling loop, so scanning, connecting and commands need Start
 * to have run. Scan results go out through OnFoundDevice for each device and through
 * OnGetListDevices when the scan ends; connection changes go out through OnGetConnectionStatus.
 * Start, Stop and SetData commands go to the bike as JSON, and are skipped when IsDemo is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using ArduinoBluetoothAPI;
using BluetoothDevicesAPI;
using CommandInfo = BluetoothDevicesAPI.AFB6119.CommandInfo;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class BLEManager : SingletonMonoBehaviour<BLEManager>
{
    public bool IsDemo;

    public enum CONNECTION_STATUS
    {
        CONNECTION_STATUS_NOT_CONNECT = 0,
        CONNECTION_STATUS_CHECKING = 1,
        CONNECTION_STATUS_CONNECTED = 2
    }

    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private BluetoothDevicesManager
        bluetoothDevicesManager;


    public Action<List<BluetoothDevice>> OnGetListDevices;
    public Action<BluetoothDevice> OnFoundDevice;
    public Action<string, int> OnGetConnectionStatus;
    public List<ConnectedDeviceData> connectedDevices;

    /// <summary>
    /// Set by the polling loop once any device reports a positive wheel value; nothing shown ever
    /// sets it back to false.
    /// </summary>
    private bool usingWheelRevolutionData;
    private bool usingCrankRevolutionData;

    private float countTime;
    private float cycleSpeed;

    public bool IsCycling { get; set; }

    /// <summary>
    /// Null until a device first reports a positive cadence. After that, a poll with no cadence
    /// sets it to 0, so HasValue stays true.
    /// </summary>
    private float? InstantaneousCadence;
    private float InstantaneousCadenceValue => InstantaneousCadence ?? 0;
    private float? InstantaneousSpeed;
    private float InstantaneousSpeedValue => InstantaneousSpeed ?? 0;
    private float? InstantaneousPower;

    private float HeartRateBPM;
    private float WheelRevolutionData;
    private float CrankRevolutionData;

    /// <summary>
    /// 120000 ms, so a scan stops after two minutes unless the caller cancels it sooner.
    /// </summary>
    private const int scanTimeInMs = 120000;

    /// <summary>
    /// Starts at 5. Above 60, it adds (weight - 60) / 3 clamped to 1..19; below 60, it subtracts
    /// (60 - weight) / 3 clamped to 1..4. So weight 75 gives 10, weight 61 gives 6, and the result
    /// stays within 1..24.
    /// </summary>
    public int ResistanceLevel
    {
        get
        {
            var level = 5;
            if (RuntimeData.user.info.weight > 60)
            {
                level += (int)Mathf.Clamp((RuntimeData.user.info.weight - 60) / 3, 1, 19);
            }
            else if (RuntimeData.user.info.weight < 60)
            {
                level -= (int)Mathf.Clamp((60 - RuntimeData.user.info.weight) / 3, 1, 4);
            }

            return level;
        }
    }

    private bool HasAFB6119 => bluetoothDevicesManager.HasAFB6119();

    private void Start()
    {
        connectedDevices = new List<ConnectedDeviceData>();
        DontDestroyOnLoad(gameObject);

        bluetoothDevicesManager = new BluetoothDevicesManager();

        // The subscription is made before the handler coroutine starts, so connection changes from
        // its first pass are reported.
        bluetoothDevicesManager.OnConnectionChanged += new BluetoothDevicesManager.ConnEventFn(OnConnectionChanged);
        StartCoroutine(bluetoothDevicesManager.DeviceManagerHandle());

        StartCoroutine(LoopGetData());
    }

    private void OnDestroy()
    {
        if (bluetoothDevicesManager != null)
        {
            bluetoothDevicesManager.Dispose();
        }
    }

    private HashSet<string> devicePrefixs = new HashSet<string>
    {
        "MINOURA",
        "KICKR SNAP",
        "OMVR",       // Garmin Edge 520J Classic
        "BK6SC",      // Garmin Edge 520J Mate
        "Nordic_CSC",
        "AFB6119"     // Black Bike
    };

    public void ScanBLE(System.Threading.CancellationToken cancellationToken = default)
    {
        // The task is not awaited, so this returns at once; the results arrive later through
        // OnFoundDevice and OnGetListDevices.
        ScanAsync(cancellationToken).ConfigureAwait(true);
    }

    private async Task ScanAsync(System.Threading.CancellationToken cancellationToken = default)
    {
        Debug.LogError("Start ScanAsync");
        List<BluetoothDevice> bluetoothDevices = new List<BluetoothDevice>();
        var timeoutToken = new System.Threading.CancellationTokenSource();
        try
        {
            using (var linkedTokenSource =
                   System.Threading.CancellationTokenSource.CreateLinkedTokenSource(timeoutToken.Token, cancellationToken))
            {
                // The linked token ends the enumeration at whichever comes first, the two-minute
                // timeout or the caller's cancellation.
                timeoutToken.CancelAfter(scanTimeInMs);
                await foreach (BluetoothDevice device in BluetoothHelper.ScanDevicesAsync(linkedTokenSource.Token))
                {
                    bluetoothDevices.Add(device);
                    Debug.Log("OnScanFoundDevice: " + device.DeviceName + ", " + device.DeviceID);
                    OnScanFoundDevice(device);
                }
            }
        }
        catch (Exception e)
        {
            // Any exception is only logged, and the scan still finishes below with the devices
            // collected so far.
            Debug.LogException(e);
        }

        Debug.LogError("End ScanAsync");
        OnScanEnded(bluetoothDevices);
    }

    public void OnConnectionChanged(BLEDevices device)
    {
        var deviceName = device.GetDeviceName();
        var connStatus = device.GetConnStatus();
        OnGetConnectionStatus?.Invoke(deviceName, connStatus);
        // Status 2 is CONNECTION_STATUS_CONNECTED.
        Debug.Log("OnConnectionChanged: " + deviceName + " - connected:   " + (connStatus == 2) +
                  " - category: " + device.Category + " - GenericCategory: " + device.GenericCategory);
    }

    private void OnScanEnded(List<BluetoothDevice> devices)
    {
        OnGetListDevices?.Invoke(devices);
    }

    private void OnScanFoundDevice(BluetoothDevice device)
    {
        // Any earlier entry with the same ID is dropped before feeding, so repeated scans keep one
        // entry per device.
        var itemAdded = BluetoothHelper.CheckDeviceWithSameIdExist(device);
        if (itemAdded != null)
        {
            BluetoothHelper.RemoveDevice(itemAdded);
        }

        BluetoothHelper.FeedDevice(device);
        OnFoundDevice?.Invoke(device);
    }

    public void ConnectDevice(string deviceName)
    {
        bluetoothDevicesManager.AddDevice(deviceName, true);
    }

    public void DisconnectDevice(string deviceName)
    {
        bluetoothDevicesManager.RemoveDevice(deviceName);
    }
    
    public void SetResistanceLevel(int level)
    {
        
    }
    
    /// <summary>
    /// Sources are tried in priority order. A cadence reading comes first, using instantaneous
    /// speed or else speed converted from cadence. Next come crank data and then wheel data. These
    /// three go through CalculateSpeed, which holds speed while pedalling and decays it when the
    /// rpm is zero. The later branches return raw values only when none of these applies.
    /// </summary>
    public float GetCycleSpeed()
    {
        if (InstantaneousCadence.HasValue)
        {
            var speed = InstantaneousSpeed ?? MyUtils.ConvertCadenceToSpeed(InstantaneousCadence.Value);
            return CalculateSpeed(InstantaneousCadence.Value, speed);
        }

        if (usingCrankRevolutionData)
        {
            return CalculateSpeed(CrankRevolutionData, MyUtils.ConvertCadenceToSpeed(CrankRevolutionData));
        }

        if (usingWheelRevolutionData)
        {
            return CalculateSpeed(WheelRevolutionData, MyUtils.ConvertWheelRevolutionToSpeed(WheelRevolutionData));
        }

        if (InstantaneousSpeed.HasValue)
        {
            return InstantaneousSpeed.Value;
        }

        if (InstantaneousCadence.HasValue)
        {
            return MyUtils.ConvertCadenceToSpeed(InstantaneousCadence.Value);
        }

        if (CrankRevolutionData > 0)
        {
            return MyUtils.ConvertCadenceToSpeed(CrankRevolutionData);
        }

        if (WheelRevolutionData > 0)
        {
            return MyUtils.ConvertWheelRevolutionToSpeed(WheelRevolutionData);
        }

        return InstantaneousSpeedValue;


        // A positive rpm records the speed and the time. At zero rpm, each call made more than 0.5
        // s after the last change lowers the cached speed by 1, floored at 0. So 12 becomes 11,
        // then 10, and 0.4 becomes 0. The decay happens only while GetCycleSpeed keeps being
        // called.
        float CalculateSpeed(float rpm, float speed)
        {
            if (rpm > 0)
            {
                countTime = Time.time;
                cycleSpeed = speed;
                IsCycling = true;
            }
            else
            {
                IsCycling = false;
                if (Time.time - countTime > 0.5f)
                {
                    countTime = Time.time;
                    cycleSpeed = Mathf.Clamp(--cycleSpeed, 0f, cycleSpeed);
                }
            }

            return cycleSpeed;
        }
    }

    /// <summary>
    /// Crank data wins, then wheel data converted to cadence; otherwise the instantaneous cadence
    /// is used, with 0 when there has never been one.
    /// </summary>
    public float GetCadence()
    {
        if (usingCrankRevolutionData)
        {
            return CrankRevolutionData;
        }

        if (usingWheelRevolutionData)
        {
            return MyUtils.ConvertWheelRevolutionToCadence(WheelRevolutionData);
        }

        return InstantaneousCadenceValue;
    }

    public float GetHeartRate()
    {
        return HeartRateBPM;
    }

    public float? GetWatt()
    {
        // Null until a device reports positive power. It keeps the last positive value through
        // polls without power, until ResetData clears it.
        return InstantaneousPower;
    }

    public void AddOrRemoveConnectedDevice(ConnectedDeviceData device, int status)
    {
        Debug.Log(device);
        Debug.Log(status);
        Debug.Log(2);

        Debug.Log(SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Count);
        // Status 2 adds the device and any other status removes it. Adding does not check for
        // duplicates, so the same entry can be added twice.
        if (status == 2)
        {
            SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Add(device);
            return;
        }

        SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Remove(device);
    }

    public void ResetData()
    {
        // Only power is cleared here; the other readings are rewritten by every poll.
        InstantaneousPower = null;
    }

    public void StartInBikeDoor()
    {
       if (!IsDemo)
       {
           bluetoothDevicesManager.SetData(JsonUtility.ToJson(
               new CommandInfo
               {
                   command = "Start"
               }));
           Debug.Log("StartBikeDoor");
       }
    }

    public void StopInBikeDoor()
    {
        if (!IsDemo)
        {
            bluetoothDevicesManager.SetData(JsonUtility.ToJson(
                new CommandInfo
                {
                    command = "Stop"
                }));
            Debug.Log("StopBikeDoor");
        }
    }
    
    public void SetResistanceLevelInBikeDoor(int level, int incline = 0)
    {
        if (!IsDemo)
        {
            // JsonUtility serialises the CommandInfo's fields into the command string that SetData
            // sends.
            var str = JsonUtility.ToJson(
                new CommandInfo
                {
                    command = "SetData",
                    ResistanceLevel = level,
                    incline = incline,
                });
            bluetoothDevicesManager.SetData(str);
            Debug.Log(str);
        }
    }
    
    
    private IEnumerator LoopGetData()
    {
        // The first poll comes 10 seconds after Start, then one every second for as long as the
        // component lives.
        yield return new WaitForSeconds(10);

        while (true)
        {
            yield return new WaitForSeconds(1);

            var data = bluetoothDevicesManager.GetData();
            // JsonUtility cannot parse a top-level JSON array, so the raw device array is wrapped
            // in an object field that DevicesDataList can read.
            data = "{\"allDevicesData\":" + data + "}";

            ConnectedDeviceData[] listPeripheral;

            if (!string.IsNullOrEmpty(data))
            {
                try
                {
                    listPeripheral = JsonUtility.FromJson<DevicesDataList>(data).allDevicesData;
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                    listPeripheral = null;
                }
            }
            else
            {
                listPeripheral = null;
            }

            // These are fresh for each poll. Any reading no device supplies falls back to zero or
            // null when it is copied into the fields below.
            var heartRateBPM = 0f;
            float? instantaneousCadence = null;
            float? instantaneousSpeed = null;
            float? instantaneousPower = null;
            var wheelRevolutionData = 0f;
            var crankRevolutionData = 0f;
            if (listPeripheral != null && listPeripheral.Length > 0)
            {
                Debug.Log("connectedDevices: " + listPeripheral.Length);
                foreach (var device in listPeripheral)
                {
                    // Heart rate comes from the first device with a non-zero value; zeros leave it
                    // open for later devices.
                    if (heartRateBPM == 0)
                    {
                        heartRateBPM = device.HeartRateBPM;
                        Debug.Log("HeartRateBPM: " + heartRateBPM);
                    }

                    if (!instantaneousCadence.HasValue && device.InstantaneousCadence > 0)
                    {
                        instantaneousCadence = device.InstantaneousCadence;
                        Debug.Log("InstantaneousCadence: " + instantaneousCadence);
                    }

                    if (!instantaneousSpeed.HasValue && device.InstantaneousSpeed > 0)
                    {
                        instantaneousSpeed = device.InstantaneousSpeed;
                        Debug.Log("InstantaneousSpeed: " + instantaneousSpeed);
                    }

                    if (!instantaneousPower.HasValue && device.InstantaneousPower > 0)
                    {
                        instantaneousPower = device.InstantaneousPower;
                        Debug.Log("InstantaneousPower: " + instantaneousPower);
                    }

                    // Once usingWheelRevolutionData is set, each device may write the wheel value
                    // while it is still 0. In effect, the first device with a positive value
                    // supplies it, and otherwise it stays 0.
                    if ((device.WheelRevolutionData > 0 || usingWheelRevolutionData) && wheelRevolutionData == 0)
                    {
                        usingWheelRevolutionData = true;
                        wheelRevolutionData = device.WheelRevolutionData;
                        Debug.Log("WheelRevolutionData sensor: " + wheelRevolutionData);
                    }
                    else if (device.WheelRevolutionData > 0 && wheelRevolutionData == 0)
                    {
                        wheelRevolutionData = device.WheelRevolutionData;
                        usingWheelRevolutionData = false;
                        Debug.Log("WheelRevolutionData: " + wheelRevolutionData);
                    }

                    if ((device.CrankRevolutionData > 0 || usingCrankRevolutionData) && crankRevolutionData == 0)
                    {
                        usingCrankRevolutionData = true;
                        crankRevolutionData = device.CrankRevolutionData;
                        Debug.Log("CrankRevolutionData sensor: " + crankRevolutionData);
                    }
                    else if (device.CrankRevolutionData > 0 && crankRevolutionData == 0)
                    {
                        crankRevolutionData = device.CrankRevolutionData;
                        usingCrankRevolutionData = false;
                        Debug.Log("CrankRevolutionData: " + crankRevolutionData);
                    }
                }
            }

            // Cadence and speed drop to 0 rather than null when a poll finds none, so that
            // GetCycleSpeed sees stopped pedalling; power is left as it was.
            if (instantaneousCadence.HasValue)
            {
                InstantaneousCadence = instantaneousCadence;
            }
            else if (InstantaneousCadence.HasValue)
            {
                InstantaneousCadence = 0;
            }

            if (instantaneousSpeed.HasValue)
            {
                InstantaneousSpeed = instantaneousSpeed;
            }
            else if (InstantaneousSpeed.HasValue)
            {
                InstantaneousSpeed = 0;
            }

            if (instantaneousPower.HasValue)
            {
                InstantaneousPower = instantaneousPower;
            }

            // Heart rate and both revolution values are replaced on every poll, falling to 0 when
            // no device reports them.
            HeartRateBPM = heartRateBPM;
            WheelRevolutionData = wheelRevolutionData;
            CrankRevolutionData = crankRevolutionData;
        }
    }
}
