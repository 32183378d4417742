/*
 * Forwards each platform call to the matching static method of AndroidBLEManager with its
 * arguments and adds no logic of its own. Init must be called before the rest, since every other
 * call reaches the Java manager that AndroidBLEManager.Init creates.
 */
using UnityEngine;

internal class ImplAndroid
{
    public static void Init()
    {
        AndroidBLEManager.Init();
    }

    public static bool IsBluetoothOn()
    {
        return AndroidBLEManager.IsBluetoothOn();
    }

    public static void StartDeviceScan()
    {
        AndroidBLEManager.StartDeviceScan();
    }

    /// <summary>
    /// Neither this wrapper nor the other poll wrappers pass the block flag on. Each result is
    /// whatever one call to AndroidBLEManager returns.
    /// </summary>
    public static ScanStatus PollDevice(out DeviceUpdate device, bool block)
    {
        return AndroidBLEManager.PollDevice(out device);
    }

    public static void StopDeviceScan()
    {
        AndroidBLEManager.StopDeviceScan();
    }

    public static void ScanServices(string deviceId, bool pair)
    {
        AndroidBLEManager.ScanServices(deviceId, pair);
    }

    public static ScanStatus PollService(out Service service, bool block)
    {
        return AndroidBLEManager.PollService(out service);
    }
    
    public static void ScanCharacteristics(string deviceId, string serviceId)
    {
        AndroidBLEManager.ScanCharacteristics(deviceId, serviceId);
    }
    
    public static ScanStatus PollCharacteristic(out Characteristic characteristic, bool block)
    {
        return AndroidBLEManager.PollCharacteristic(out characteristic);
    }
    
    public static bool SubscribeCharacteristic(string deviceId, string serviceId, string characteristicId)
    {
        return AndroidBLEManager.SubscribeCharacteristic(deviceId, serviceId, characteristicId);
    }
    
    public static bool PollData(out BLEData data, bool block)
    {
        return AndroidBLEManager.PollData(out data);
    }
    
    /// <summary>
    /// Unlike the poll wrappers, SendData does pass block on to AndroidBLEManager.
    /// </summary>
    public static bool SendData(BLEData data, bool block)
    {
        return AndroidBLEManager.SendData(data, block);
    }
    
    public static bool IsConnected(string deviceId)
    {
        return AndroidBLEManager.IsConnected(deviceId);
    }
    
    public static void Disconnect(string deviceId)
    {
        AndroidBLEManager.Disconnect(deviceId);
    }

    public static void Quit()
    {
        AndroidBLEManager.Quit();
    }

    /// <summary>
    /// buf is always assigned by AndroidBLEManager.GetError, with the Java side's error text in
    /// msg.
    /// </summary>
    public static void GetError(out ErrorMessage buf)
    {
        AndroidBLEManager.GetError(out buf);
    }
}
