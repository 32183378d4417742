using System;

// The records that every Bluetooth LE backend (ImplAndroid, MacOSBle, the stand-in adapter) hands to
// ArduinoBluetoothAPI.BluetoothHelper through ArduinoBluetoothAPI.Impl. The Android path fills them
// with JsonUtility, so the field names are the JSON keys.

/// <summary>
/// State of a scan or of a service/characteristic walk, as the backends report it with each poll.
/// </summary>
public enum ScanStatus
{
    PROCESSING,
    AVAILABLE,
    FINISHED
}

/// <summary>
/// One advertisement update. The is*Updated flags say which of the other fields this update carries.
/// A class, because MacOSBle edits the stored records in place.
/// </summary>
[Serializable]
public class DeviceUpdate
{
    public string id;
    public bool isConnectable;
    public bool isConnectableUpdated;
    public ushort appearance;
    public string name;
    public bool isNameUpdated;
    public bool isPaired;
    public int rssi;
    public bool isRssiUpdated;
    public string srvc;
    public bool isServiceUpdated;
}

[Serializable]
public struct Service
{
    public string uuid;
}

[Serializable]
public struct Characteristic
{
    public string uuid;
    public string userDescription;
}

/// <summary>
/// A packet in either direction: the first size bytes of buf, for one characteristic of one device.
/// </summary>
[Serializable]
public struct BLEData
{
    public byte[] buf;
    public short size;
    public string deviceId;
    public string serviceUuid;
    public string characteristicUuid;
}

/// <summary>
/// The last error of the backend; "Ok" when there is none.
/// </summary>
[Serializable]
public struct ErrorMessage
{
    public string msg;
}
