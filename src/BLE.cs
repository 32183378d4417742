/*
 * Drives a BluetoothDevicesManager from Unity UI. Start creates the manager, subscribes to its
 * connection events and runs its handling coroutine. Public methods then scan, add or remove
 * devices by name, and write data. A second coroutine copies whatever GetData returns into a Text
 * field once a second.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ArduinoBluetoothAPI;
using BluetoothDevicesAPI;
using UnityEngine.UI;
using System;

public class BLE : MonoBehaviour
{
    BluetoothDevicesAPI.BluetoothDevicesManager helper = null;

    public Text txtValue;
    public InputField resistanceInput;

    // Start is called before the first frame update
    

    void Start()
    {
        this.helper = new BluetoothDevicesManager();
        // The handler is attached before StartCoroutine, because StartCoroutine runs the coroutine
        // up to its first yield at once, and any event raised then would otherwise be missed.
        this.helper.OnConnectionChanged += new BluetoothDevicesManager.ConnEventFn(this.OnConnectionChanged);
        StartCoroutine(helper.DeviceManagerHandle());
        StartCoroutine(TestLoop());
    }

    //  Gets called when scan will be stopped
    public void OnScanEnded(List<BluetoothDevice> devices)
    {
        Debug.Log("================ Scan done ====================");
        foreach (BluetoothDevice b in devices)
        {
            Debug.Log(string.Format("Device: {0}, mac {1}, rssi: {2} ,category: {3}, generic: {4}", b.DeviceName, b.DeviceAddress, b.Rssi, b.Category, b.GenericCategory));
        }
        Debug.Log("===============================================");

    }

    //  Gets called if a device is connected or disconnected
    public void OnConnectionChanged(BLEDevices device)
    {
        string sName = device.GetDeviceName();
        int iStatus = device.GetConnStatus();

        // Status 2 is logged as connected, 0 as disconnected and 1 as connecting. Any other value
        // logs nothing.
        if (2 == iStatus)
        {
            Debug.Log(string.Format("{0} Connected {1}", sName, DateTime.Now));
        }
        else if (0 == iStatus)
        {
            Debug.Log(string.Format("{0} Disconnect {1}", sName, DateTime.Now));
        }
        else if (1 == iStatus)
        {
            Debug.Log(string.Format("{0} Connecting {1}", sName, DateTime.Now));
        }
    }

    public void ScanBLE()
    {
        // OnScanEnded receives the device list once the scan stops. The second argument is passed
        // as null.
        helper.ScanDevice(this.OnScanEnded, null);
    }

    //  Connects to the bike (partial device name match is supported)
    public void ConnectBike()
    {
        Debug.Log("=============== Connect Bike =================");
        helper.AddDevice("AFB6119", true);
    }

    public void DisconnectBike()
    {
        Debug.Log("=============== Disconnect Bike =================");
        // Removes the device by the same name string that ConnectBike adds.
        helper.RemoveDevice("AFB6119");
    }

    //  Connects to the heart rate sensor (partial device name match supported)
    public void ConnectSensor()
    {
        Debug.Log("=============== Connect Sensor =================");
        helper.AddDevice("Nordic_HRM", true);
    }

    public void DisconnectSensor()
    {
        Debug.Log("=============== Disconnect Sensor =================");
        helper.RemoveDevice("Nordic_HRM");
    }
    public void WriteResistance()
    {
        helper.SetData("");
    }

    private IEnumerator TestLoop()
    {
        // Waits 10 seconds before the first read, then overwrites txtValue every second for as
        // long as the coroutine runs. Unity stops it when this object is deactivated or this
        // component is destroyed.
        yield return new WaitForSeconds(10);
        while (true)
        {
            yield return new WaitForSeconds(1);
            txtValue.text = helper.GetData();
        }
    }
}
