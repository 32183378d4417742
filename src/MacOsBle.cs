/*
 * Wraps a native macOS Bluetooth LE plugin for Unity. Plain calls go straight to the plugin, while
 * discovery results and incoming data come back through callbacks that fill static queues. Each
 * Poll method hands the plugin a handler, then dequeues at most one queued item and returns the
 * plugin's status. When the queue is empty it gives back a placeholder whose id or uuid is
 * "unkowned". A second callback path, registered by Init through SetDelegate, routes device
 * updates and messages into events, and one subscriber merges device updates by id into
 * listDeviceStored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Linq;
using BluetoothDevicesAPI;
using AOT;

/// <summary>
/// All state is static, so one set of queues and events is shared by every caller in the process.
/// </summary>
class MacOSBle
{
    private const string libName = "MacOsSwiftPlugin";

    [DllImport("MacOsSwiftPlugin")]
    private static extern void BlePluginMacOS_Init();
    [DllImport("MacOsSwiftPlugin")]
    private static extern bool BlePluginMacOS_IsBluetoothOn();
    [DllImport("MacOsSwiftPlugin")]
    private static extern void BlePluginMacOS_StartDeviceScan();
    [DllImport("MacOsSwiftPlugin")]
    private static extern void BlePluginMacOS_StopDeviceScan();
    [DllImport("MacOsSwiftPlugin")]
    private static extern bool BlePluginMacOS_SubscribeCharacteristic(string deviceId,
                                                                        string serviceId,
                                                                        string characteristicId);
    [DllImport("MacOsSwiftPlugin")]
    private static extern bool BlePluginMacOS_IsConnected(string deviceId);
    [DllImport("MacOsSwiftPlugin")]
    private static extern void BlePluginMacOS_Disconnect(string deviceId);

    [DllImport("MacOsSwiftPlugin")]
    private static extern void BlePluginMacOS_Quit();

    /*
        THREADS METHODS
    */

    [DllImport("MacOsSwiftPlugin")]
    private static extern ScanStatus BlePluginMacOS_ScanServices(string deviceId, bool pair);
    [DllImport("MacOsSwiftPlugin")]
    private static extern ScanStatus BlePluginMacOS_ScanCharacteristics(string deviceId, string serviceId);

    /// <summary>
    /// Each Poll function takes a managed handler that the plugin calls with discovered items; the
    /// handlers below only queue what they receive.
    /// </summary>
    [DllImport("MacOsSwiftPlugin")]
    private static extern ScanStatus BlePluginMacOS_PollDevice(BlePluginMacOS_CallBackTypePollDevice callback);

    [DllImport("MacOsSwiftPlugin")]
    private static extern ScanStatus BlePluginMacOS_PollService(BlePluginMacOS_CallBackTypePollService callback);
    [DllImport("MacOsSwiftPlugin")]
    private static extern ScanStatus BlePluginMacOS_PollCharacteristic(BlePluginMacOS_CallBackTypePollCharacteristic callback);
    /// <summary>
    /// Unlike the other Poll functions, PollData reports a bool instead of a ScanStatus.
    /// </summary>
    [DllImport("MacOsSwiftPlugin")]
    private static extern bool BlePluginMacOS_PollData(BlePluginMacOS_CallBackTypePollData callback);
    [DllImport("MacOsSwiftPlugin")]
    private static extern bool BlePluginMacOS_GetError();
    /// <summary>
    /// buf is passed as hex text describing size bytes; the SendData wrapper builds it from a
    /// BLEData.
    /// </summary>
    [DllImport("MacOsSwiftPlugin")]
    private static extern bool BlePluginMacOS_SendData(string buf, int size, string deviceId, string serviceId, string characteristicId);

    /// <summary>
    /// Devices reported by the poll device handler, drained one per PollDevice call.
    /// </summary>
    static Queue<DeviceUpdate> listDevices = new Queue<DeviceUpdate>();
    /// <summary>
    /// Holds devices from both callback paths: DeviceUpdateAction merges by id, but the poll
    /// handler appends, so the same id can appear more than once.
    /// </summary>
    static List<DeviceUpdate> listDeviceStored = new List<DeviceUpdate>();
    /// <summary>
    /// Service uuids queued by the poll service handler, one dequeued per PollService call.
    /// </summary>
    static Queue<Service> listServices = new Queue<Service>();
    /// <summary>
    /// Characteristics queued by their poll handler, one dequeued per PollCharacteristic call.
    /// </summary>
    static Queue<Characteristic> listCharacteristics = new Queue<Characteristic>();
    /// <summary>
    /// Data packets, including ones whose deviceId was set to "unkowned" because the hex text
    /// failed to parse or had the wrong length.
    /// </summary>
    static Queue<BLEData> listBleDatas = new Queue<BLEData>();

    /*
        DELEGATES CALLBACKS   C#<->Unmanaged
    */
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BlePluginMacOS_CallBackTypeError(
        [In, MarshalAs(UnmanagedType.LPStr)] string errorText);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BlePluginMacOS_CallBackTypePollService([In, MarshalAs(UnmanagedType.LPStr)] string uuid);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BlePluginMacOS_callBackServiceType(Service res);
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BlePluginMacOS_CallBackTypePollCharacteristic(
    [In, MarshalAs(UnmanagedType.LPStr)] string uuid,
    [In, MarshalAs(UnmanagedType.LPStr)] string userDescription
);
    /// <summary>
    /// size is the byte count the hex text should decode to; the data handler compares it with the
    /// decoded length.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BlePluginMacOS_CallBackTypePollData(
            [In, MarshalAs(UnmanagedType.LPStr)] string dataEncodebase64,
            [In] Int16 size,
            [In, MarshalAs(UnmanagedType.LPStr)] string deviceId,
            [In, MarshalAs(UnmanagedType.LPStr)] string serviceId,
            [In, MarshalAs(UnmanagedType.LPStr)] string characteristicId
        );
    /// <summary>
    /// The eleven arguments arrive in this order and are copied one to one into a DeviceUpdate by
    /// the poll device handler.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void BlePluginMacOS_CallBackTypePollDevice(
        [In, MarshalAs(UnmanagedType.LPStr)] string id,
        [In] UInt16 appearance,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        [In, MarshalAs(UnmanagedType.LPStr)] string srvc,
        [In] int rssi,
        [In] bool isConnectable,
        [In] bool isPaired,
        [In] bool isConnectableUpdated,
        [In] bool isRssiUpdated,
        [In] bool isServiceUpdated,
        [In] bool isNameUpdated
        );

    /// <summary>
    /// Handlers are registered before the plugin starts; calling Init again subscribes a second
    /// copy of each handler, and every event then runs both.
    /// </summary>
    public static void Init()
    {
        SetDelegate();
        BlePluginMacOS_Init();
    }
    //CALLBACKS EVENTS
    public static event Action<string> CallBackAction;
    //This action is only for updates
    public static event Action<DeviceUpdate> DeviceUpdateAction;
    // Held in static fields so the callbacks kept by the native side stay alive.
    static FrameworkUpdateDeviceCallback frameworkUpdateDeviceCallback = FrameworkUpdateDeviceCallbackHandler;
    static FrameworkMessageCallback frameworkMessageCallback = FrameworkMessageCallbackHandler;
    //This actiton is a map in the framework to use with delegate due to no global variable between threads
    public static void SetDelegate()
    {
        // Merges an update into listDeviceStored: an unknown id is appended as is, a known id has
        // every field except id overwritten.
        DeviceUpdateAction += (device) =>
        {
            // Entries with a null id never match, so an update whose id is null is always
            // appended.
            int i = listDeviceStored.FindIndex((e) => e.id == device.id && e.id != null);
            if (i < 0)
            {
                listDeviceStored.Add(device);
                return;
            }
            DeviceUpdate d = listDeviceStored[i];
            d.appearance = device.appearance;
            d.name = device.name;
            d.srvc = device.srvc;
            d.rssi = device.rssi;
            d.isConnectable = device.isConnectable;
            d.isPaired = device.isPaired;
            d.isConnectableUpdated = device.isConnectableUpdated;
            d.isRssiUpdated = device.isRssiUpdated;
            d.isServiceUpdated = device.isServiceUpdated;
            d.isNameUpdated = device.isNameUpdated;
            // The element is reassigned from d so the list holds the merged values even when
            // DeviceUpdate is a value type.
            listDeviceStored[i] = d;
        };

        // Framework messages are only logged.
        CallBackAction += (msg) =>
        {
            Debug.Log("framework message: " + msg);
        };

        // After this call the plugin may invoke FrameworkUpdateDeviceCallbackHandler and
        // FrameworkMessageCallbackHandler from native code.
        framework_setDelegate(frameworkUpdateDeviceCallback, frameworkMessageCallback);
    }
    //Native to callback to the delegates of scripting backends
    //see: https://support.unity3d.com/hc/en-us/articles/360039814712
    /// <summary>
    /// This function be called from Objective-C, only messages
    /// </summary>
    /// <param name="msg"></param>
    [MonoPInvokeCallback(typeof(FrameworkMessageCallback))]
    public static void FrameworkMessageCallbackHandler([In, MarshalAs(UnmanagedType.LPStr)] string msg)
    {
        // The event is invoked without a null check, so it throws unless SetDelegate has
        // subscribed a handler.
        CallBackAction(msg);
    }
    /// <summary>
    ///  This function will be called from Obj-c
    /// </summary>
    [MonoPInvokeCallback(typeof(FrameworkUpdateDeviceCallback))]
    public static void FrameworkUpdateDeviceCallbackHandler(
        [In, MarshalAs(UnmanagedType.LPStr)] string id,

        [In, MarshalAs(UnmanagedType.LPStr)] UInt16 appearance,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        [In, MarshalAs(UnmanagedType.LPStr)] string srvc,
        [In, MarshalAs(UnmanagedType.LPStr)] int rssi,
        [In, MarshalAs(UnmanagedType.LPStr)] bool isConnectable,
        [In, MarshalAs(UnmanagedType.LPStr)] bool isPaired,
        [In, MarshalAs(UnmanagedType.LPStr)] bool isConnectableUpdated,
        [In, MarshalAs(UnmanagedType.LPStr)] bool isRssiUpdated,
        [In, MarshalAs(UnmanagedType.LPStr)] bool isServiceUpdated,
        [In, MarshalAs(UnmanagedType.LPStr)] bool isNameUpdated
    )
    {

        // The update goes to DeviceUpdateAction, which does the merge into listDeviceStored;
        // nothing is queued for PollDevice on this path.
        DeviceUpdate device = new DeviceUpdate();

        device.id = id;
        device.appearance = appearance;
        device.name = name;
        device.srvc = srvc;
        device.rssi = rssi;
        device.isConnectable = isConnectable;
        device.isPaired = isPaired;
        device.isConnectableUpdated = isConnectableUpdated;
        device.isRssiUpdated = isRssiUpdated;
        device.isServiceUpdated = isServiceUpdated;
        device.isNameUpdated = isNameUpdated;

        DeviceUpdateAction(device);
    }
    /// <summary>
    /// Forwards to the same CallBackAction as FrameworkMessageCallbackHandler; the attribute names
    /// the poll service delegate type, whose single string parameter this matches.
    /// </summary>
    [MonoPInvokeCallback(typeof(BlePluginMacOS_CallBackTypePollService))]
    public static void framework_messageCallbackHandler(string msg)
    {
        CallBackAction(msg);
    }

    [DllImport("MacOsSwiftPlugin")]
    private static extern void frameworkUpdateDevice(FrameworkUpdateDeviceCallback callback);

    [DllImport("MacOsSwiftPlugin")]
    private static extern void framework_setDelegate(FrameworkUpdateDeviceCallback callback, FrameworkMessageCallback callback2);

    /*
    CALLBACKS TYPES
    */
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void FrameworkUpdateDeviceCallback(
        [In, MarshalAs(UnmanagedType.LPStr)] string id,
        [In] UInt16 appearance,
        [In, MarshalAs(UnmanagedType.LPStr)] string name,
        [In, MarshalAs(UnmanagedType.LPStr)] string srvc,
        [In] int rssi,
        [In] bool isConnectable,
        [In] bool isPaired,
        [In] bool isConnectableUpdated,
        [In] bool isRssiUpdated,
        [In] bool isServiceUpdated,
        [In] bool isNameUpdated
    );
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate void FrameworkMessageCallback([In, MarshalAs(UnmanagedType.LPStr)] string msg);

    public static bool IsBluetoothOn()
    {
        return BlePluginMacOS_IsBluetoothOn();
    }

    public static void StartDeviceScan()
    {
        BlePluginMacOS_StartDeviceScan();
    }
    public static void StopDeviceScan()
    {
        BlePluginMacOS_StopDeviceScan();
    }

    /// <summary>
    /// The ScanStatus returned by the plugin is not passed on to the caller.
    /// </summary>
    public static void ScanServices(string serviceUuid, bool pair)
    {
        BlePluginMacOS_ScanServices(serviceUuid, pair);
    }
    public static void ScanCharacteristics(string deviceId, string serviceId)
    {
        BlePluginMacOS_ScanCharacteristics(deviceId, serviceId);
    }

    public static bool SubscribeCharacteristic(string deviceId, string serviceId, string characteristicId)
    {
        return BlePluginMacOS_SubscribeCharacteristic(deviceId, serviceId, characteristicId);
    }

    public static bool IsConnected(string deviceId)
    {
        return BlePluginMacOS_IsConnected(deviceId);
    }
    public static void Disconnect(string deviceId)
    {
        BlePluginMacOS_Disconnect(deviceId);
    }
    public static void Quit()
    {
        BlePluginMacOS_Quit();
    }

    //------------------------------------messages-----------------------
    [MonoPInvokeCallback(typeof(BlePluginMacOS_CallBackTypePollDevice))]
    static void BlePluginMacOS_CallBackTypePollDeviceHandler(
        [In, MarshalAs(UnmanagedType.LPStr)]
        string id,
        [In, MarshalAs(UnmanagedType.LPStr)]
        UInt16 appearance,
        [In, MarshalAs(UnmanagedType.LPStr)]
        string name,
        [In, MarshalAs(UnmanagedType.LPStr)]
        string srvc,
        [In, MarshalAs(UnmanagedType.LPStr)]
        int rssi,
        [In, MarshalAs(UnmanagedType.LPStr)]
        bool isConnectable,
        [In, MarshalAs(UnmanagedType.LPStr)]
        bool isPaired,
        [In, MarshalAs(UnmanagedType.LPStr)]
        bool isConnectableUpdated,
        [In, MarshalAs(UnmanagedType.LPStr)]
        bool isRssiUpdated,
        [In, MarshalAs(UnmanagedType.LPStr)]
        bool isServiceUpdated,
        [In, MarshalAs(UnmanagedType.LPStr)]
        bool isNameUpdated
        )
    {
        // Each polled device both joins the queue for PollDevice and is appended to
        // listDeviceStored, without the id merge done by DeviceUpdateAction.
        DeviceUpdate temp = new DeviceUpdate();

        temp.id = id;
        temp.appearance = appearance;
        temp.name = name;
        temp.srvc = srvc;
        temp.rssi = rssi;
        temp.isConnectable = isConnectable;
        temp.isPaired = isPaired;
        temp.isConnectableUpdated = isConnectableUpdated;
        temp.isRssiUpdated = isRssiUpdated;
        temp.isServiceUpdated = isServiceUpdated;
        temp.isNameUpdated = isNameUpdated;

        listDevices.Enqueue(temp);
        listDeviceStored.Add(temp);
    }

    public static ScanStatus PollDevice(out DeviceUpdate device)
    {
        // Polling first lets the plugin invoke the handler; only one device is dequeued per call,
        // so any others wait for later calls.
        ScanStatus s = BlePluginMacOS_PollDevice(BlePluginMacOS_CallBackTypePollDeviceHandler);

        // Stays the result only when nothing is queued; the returned status comes from the plugin
        // either way.
        device = new DeviceUpdate { id = "unkowned" };

        if (listDevices.Count > 0)
            device = listDevices.Dequeue();

        return s;

    }

    [MonoPInvokeCallback(typeof(BlePluginMacOS_CallBackTypePollService))]
    static void BlePluginMacOS_CallBackTypePollServiceHandler([In, MarshalAs(UnmanagedType.LPStr)] string msg)
    {
        Service temp = new Service();
        // Every received service uuid is also written to the Unity error log.
        Debug.LogError(msg);
        temp.uuid = msg;
        listServices.Enqueue(temp);

    }
    public static ScanStatus PollService(out Service service)
    {
        // The placeholder is set before polling here, unlike PollDevice, but it is still replaced
        // only when the queue is non-empty.
        service = new Service { uuid = "unkowned" };
        ScanStatus s = BlePluginMacOS_PollService(BlePluginMacOS_CallBackTypePollServiceHandler);
        if (listServices.Count > 0)
            service = listServices.Dequeue();
        return s;
    }

    [MonoPInvokeCallback(typeof(BlePluginMacOS_CallBackTypePollCharacteristic))]
    static void BlePluginMacOS_CallBackTypePollCharacteristicHandler(
        [In, MarshalAs(UnmanagedType.LPStr)] string uuid,
        [In, MarshalAs(UnmanagedType.LPStr)] string userDescription
        )
    {

        Characteristic temp = new Characteristic();
        temp.uuid = uuid;
        temp.userDescription = userDescription;
        listCharacteristics.Enqueue(temp);
    }
    public static ScanStatus PollCharacteristic(out Characteristic characteristic)
    {
        characteristic = new Characteristic { uuid = "unkowned" };
        ScanStatus s = BlePluginMacOS_PollCharacteristic(BlePluginMacOS_CallBackTypePollCharacteristicHandler);
        if (listCharacteristics.Count > 0)
            characteristic = listCharacteristics.Dequeue();
        return s;
    }
    [MonoPInvokeCallback(typeof(BlePluginMacOS_CallBackTypePollData))]
    static void BlePluginMacOS_CallBackTypePollDataHandler(
        [In, MarshalAs(UnmanagedType.LPStr)] string dataEncodebase64,
        [In, MarshalAs(UnmanagedType.LPStr)] Int16 size,
        [In, MarshalAs(UnmanagedType.LPStr)]string deviceId,
        [In, MarshalAs(UnmanagedType.LPStr)]string serviceId,
        [In, MarshalAs(UnmanagedType.LPStr)]string characteristicId
    )
    {
        // Packets are always queued; a bad one is marked by replacing deviceId with "unkowned",
        // the same id PollData uses for its empty-queue placeholder.
        BLEData temp = new BLEData();
        temp.size = size;
        temp.deviceId = deviceId;
        temp.serviceUuid = serviceId;
        temp.characteristicUuid = characteristicId;
        // The text is parsed as hex: "0A1F" with size 2 gives buf {0x0A, 0x1F}, the lengths match
        // and the ids are kept; with size 3 the check fails and deviceId is replaced.
        if (IsHexString(dataEncodebase64))
        {
            temp.buf = StringToByteArray(dataEncodebase64);
            if (temp.buf.Length != size)
                temp.deviceId = "unkowned";
        }
        else
            temp.deviceId = "unkowned";

        listBleDatas.Enqueue(temp);
    }
    public static byte[] StringToByteArray(string hex)
    {
        // Reads the text in pairs from each even index and parses every pair as base 16, so "abC1"
        // yields {0xAB, 0xC1}; an odd length would make the last Substring overrun, which
        // IsHexString excludes before the data handler calls this.
        return Enumerable.Range(0, hex.Length)
             .Where(x => x % 2 == 0)
             .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
             .ToArray();
    }
    public static bool IsHexString(string text)
    {
        if (string.IsNullOrEmpty(text))
            return false;
        if (text.Length % 2 != 0)
            return false;
        // The pattern requires the whole text to be a single run of hex digits.
        return System.Text.RegularExpressions.Regex.IsMatch(text, @"\A\b[0-9a-fA-F]+\b\Z");
    }
    public static bool PollData(out BLEData data)
    {

        data = new BLEData { deviceId = "unkowned" };
        // The returned bool comes from the plugin, not from whether a packet was dequeued.
        bool s = BlePluginMacOS_PollData(BlePluginMacOS_CallBackTypePollDataHandler);
        if (listBleDatas.Count > 0)
            data = listBleDatas.Dequeue();
        return s;
    }
    public static void GetError(out ErrorMessage buf)
    {
        // Only a flag crosses from the plugin, so the message is just "error" or "Ok".
        ErrorMessage err = new ErrorMessage { msg = BlePluginMacOS_GetError() ? "error" : "Ok" };
        buf = err;
    }

    public static bool SendData(BLEData data, bool block)
    {
        // Sends the first data.size bytes as hex text: keeping size*2 characters gives two per
        // byte, so size 3 keeps six; Substring throws if the hex text is shorter than that.
        return BlePluginMacOS_SendData(
            ParseHelper.ToHexString(data.buf).Substring(0, data.size * 2),
            data.size,
            data.deviceId,
            data.serviceUuid,
            data.characteristicUuid
        );
    }

}
