/*
 * Connects Unity code to a Java BLE manager object on Android through JNI calls. Init must run
 * first: it fetches the current Unity activity, builds the Java manager and hands it that
 * activity, and every other method uses the JCLBleManager field that Init sets. The poll methods
 * read each result as JSON text from the returned Java object's toString and parse it with
 * JsonUtility. They then read the scan state with a separate getScanStatus call, so each poll
 * makes two Java calls.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AndroidBLEManager
{
    /// <summary>
    /// Mirrors the JSON that pollData returns, with the payload as a string. JsonUtility fills it
    /// only because of the Serializable attribute and public fields, and PollData turns data into
    /// bytes afterwards.
    /// </summary>
    [System.Serializable]
    public class BLEDataConvert
    {
        public string data;
        public short size;
        public string deviceId;
        public string serviceUuid;
        public string characteristicUuid;
    }

    /// <summary>
    /// Created lazily by Instance under lockObject, so concurrent first reads still get one shared
    /// object.
    /// </summary>
    private static AndroidBLEManager instance;
    public AndroidJavaObject currentActivity;
    public AndroidJavaObject JCLBleManager;
    private static object lockObject = new object();

    public static AndroidBLEManager Instance
    {
        get
        {
            lock (lockObject)
            {
                if (instance == null)
                {
                    instance = new AndroidBLEManager();
                }

                return instance;
            }
        }
    }

    public static void Init()
    {
        // The activity is stored before the Java Init call below, which receives it as its
        // argument.
        AndroidBLEManager.Instance.currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer")
            .GetStatic<AndroidJavaObject>("currentActivity");
        AndroidBLEManager.Instance.JCLBleManager = new AndroidJavaObject("com.marozzi.btle.scanner.JCLBleManager");
        AndroidBLEManager.Instance.JCLBleManager.Call("Init", AndroidBLEManager.Instance.currentActivity);
    }

    internal static bool IsBluetoothOn()
    {
        return AndroidBLEManager.Instance.JCLBleManager.Call<bool>("IsBluetoothOn");
    }

    internal static void StartDeviceScan()
    {
        Debug.LogError("StartDeviceScan");
        AndroidBLEManager.Instance.JCLBleManager.Call("startScan");
    }

    /// <summary>
    /// When pollDevice returns null, device is still set to a new DeviceUpdate with id "unkowned",
    /// so callers always get a value and can tell the two cases apart by that id. The integer from
    /// getScanStatus is cast directly, so it must match the ScanStatus values.
    /// </summary>
    internal static ScanStatus PollDevice(out DeviceUpdate device)
    {
        AndroidJavaObject androidDevice = AndroidBLEManager.Instance.JCLBleManager.Call<AndroidJavaObject>("pollDevice");

        if (androidDevice != null)
        {
            string jsonData = androidDevice.Call<string>("toString");
            device = JsonUtility.FromJson<DeviceUpdate>(jsonData);
        }
        else
        {
            device = new DeviceUpdate();
            device.id = "unkowned";
        }

        int status = AndroidBLEManager.Instance.JCLBleManager.Call<int>("getScanStatus");

        return (ScanStatus)status;
    }

    internal static void GetError(out ErrorMessage buf)
    {
        buf = new ErrorMessage();
        buf.msg = AndroidBLEManager.Instance.JCLBleManager.Call<string>("GetError");
    }

    internal static void Quit()
    {
        AndroidBLEManager.Instance.JCLBleManager.Call("quit");
    }

    internal static void Disconnect(string deviceId)
    {
        AndroidBLEManager.Instance.JCLBleManager.Call("disconnect", deviceId);
    }

    internal static bool IsConnected(string deviceId)
    {
        return AndroidBLEManager.Instance.JCLBleManager.Call<bool>("isConnected", deviceId);
    }

    internal static bool SendData(BLEData data, bool block)
    {
        // Substring(0, size * 2) keeps the hex text for the first size bytes when each byte is
        // written as two digits: with a 20-byte buf and size 3, 6 characters are sent. A size
        // larger than half the hex length makes Substring throw ArgumentOutOfRangeException.
        return AndroidBLEManager.Instance.JCLBleManager.Call<bool>("sendData", BluetoothDevicesAPI.ParseHelper.ToHexString(data.buf).Substring(0, data.size * 2), data.deviceId, data.serviceUuid, data.characteristicUuid);
    }

    /// <summary>
    /// Returns true only when the Java side hands back a data object. Otherwise data is a new
    /// BLEData marked with deviceId "unkowned", and buf is not assigned here.
    /// </summary>
    internal static bool PollData(out BLEData data)
    {
        AndroidJavaObject androidData = AndroidBLEManager.Instance.JCLBleManager.Call<AndroidJavaObject>("pollData");
        if (androidData != null)
        {
            BLEDataConvert deserializedData = JsonUtility.FromJson<BLEDataConvert>(androidData.Call<string>("toString"));
            data = new BLEData();
            // The hex text is turned back into bytes by MacOSBle.StringToByteArray. size is copied
            // from the JSON, not taken from the array length.
            data.buf = MacOSBle.StringToByteArray(deserializedData.data);
            data.characteristicUuid = deserializedData.characteristicUuid;
            data.size = deserializedData.size;
            data.serviceUuid = deserializedData.serviceUuid;
            data.deviceId = deserializedData.deviceId;
            return true;
        }
        else
        {
            data = new BLEData();
            data.deviceId = "unkowned";
            return false;
        }
    }

    internal static bool SubscribeCharacteristic(string deviceId, string serviceId, string characteristicId)
    {
        return AndroidBLEManager.Instance.JCLBleManager.Call<bool>("subscribeCharacteristic", deviceId, serviceId, characteristicId);
    }

    internal static ScanStatus PollCharacteristic(out Characteristic characteristic)
    {
        Debug.Log("PollCharacteristic");
        AndroidJavaObject androidCharacteristic = AndroidBLEManager.Instance.JCLBleManager.Call<AndroidJavaObject>("pollCharacteristic");

        if (androidCharacteristic != null)
        {
            string jsonData = androidCharacteristic.Call<string>("toString");
            characteristic =  JsonUtility.FromJson<Characteristic>(jsonData);
        }
        else
        {
            characteristic = new Characteristic();
            characteristic.uuid = "unkowned";
        }

        // Reads the same getScanStatus call as PollDevice and PollService, so all three polls
        // report one shared status value.
        int status = AndroidBLEManager.Instance.JCLBleManager.Call<int>("getScanStatus");
        return (ScanStatus)status;
    }

    internal static void ScanCharacteristics(string deviceId, string serviceId)
    {
        AndroidBLEManager.Instance.JCLBleManager.Call("scanCharacteristics", deviceId, serviceId);
    }

    internal static ScanStatus PollService(out Service service)
    {
        Debug.Log("PollService");
        // A new Service is always returned with only uuid set, and uuid holds whatever string
        // pollService gives back.
        service = new Service();
        // in this func android implentations returns service uuid
        service.uuid = AndroidBLEManager.Instance.JCLBleManager.Call<string>("pollService");
        int status = AndroidBLEManager.Instance.JCLBleManager.Call<int>("getScanStatus");
        return (ScanStatus)status;
    }

    internal static void ScanServices(string deviceId, bool pair)
    {
        Debug.Log("ScanServices");
        AndroidBLEManager.Instance.JCLBleManager.Call("scanServices", deviceId, pair);
    }

    internal static void StopDeviceScan()
    {
        AndroidBLEManager.Instance.JCLBleManager.Call("stopScan");
    }
}
