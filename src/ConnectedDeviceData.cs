using System;

/// <summary>
/// A device row of the connection screen, and one entry of the readings that
/// BluetoothDevicesManager.GetData reports (the field names are its JSON keys).
/// isConnected holds a BLEManager.CONNECTION_STATUS value.
/// </summary>
[Serializable]
public class ConnectedDeviceData : ItemDataBase
{
    public string deviceName;
    public string Category;
    public string GenericCategory;
    public string deviceAddress;
    public int isConnected;

    public float InstantaneousSpeed;
    public float InstantaneousCadence;
    public float InstantaneousPower;
    public float HeartRateBPM;
    public float WheelRevolutionData;
    public float CrankRevolutionData;

    public ConnectedDeviceData()
    {
    }

    public ConnectedDeviceData(string deviceName, string category, string genericCategory, string deviceAddress,
        int isConnected = (int)BLEManager.CONNECTION_STATUS.CONNECTION_STATUS_NOT_CONNECT)
    {
        this.deviceName = deviceName;
        Category = category;
        GenericCategory = genericCategory;
        this.deviceAddress = deviceAddress;
        this.isConnected = isConnected;
    }
}

/// <summary>
/// Wraps the array of readings so that JsonUtility, which reads no top-level array, can parse it.
/// </summary>
[Serializable]
public class DevicesDataList
{
    public ConnectedDeviceData[] allDevicesData;
}
