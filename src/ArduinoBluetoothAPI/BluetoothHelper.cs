/*
 * Wraps a native Bluetooth LE backend, reached through the static Impl calls, behind one helper
 * object per target device, and covers scanning, service and characteristic discovery,
 * subscriptions, queued writes and notification delivery. Helpers are created through
 * GetNewInstance, which registers each one under a counter key in the static instances map; the
 * scan, connect and sync loops find helpers through that map. One sync loop serves every
 * registered helper: a shared background thread, or a BLEManager coroutine on Android. Each pass
 * refreshes connection state, sends at most one queued write and dispatches at most one polled
 * notification to the helpers whose device id matches. Scans fill the static listDevices list, and
 * a connect by name resolves the device id from that list, so a scan has to come first.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using ArduinoBluetoothAPI.Utils;
using UnityEngine;

namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// Every helper shares the static scan results, the send queue and the sync loop, and keeps its
    /// own target device, discovered services, subscription requests and cancellation token.
    /// </summary>
    public class BluetoothHelper : IDisposable
    {
        //Delegates
        public delegate void BluetoothEvents(BluetoothHelper helper);
        /// <summary>
        /// Raised by a connect that resolves the helper's device by name; the device is the
        /// listDevices entry that matched.
        /// </summary>
        public delegate void BluetoothFoundDeviceEvents(BluetoothHelper helper, BluetoothDevice device);

        /// <summary>
        /// Raised once for each newly listed device, on the thread or coroutine that runs the scan.
        /// </summary>
        public delegate void BluetoothScanDeviceEvent(BluetoothHelper helper, BluetoothDevice nearbyDevice);
        /// <summary>
        /// Receives the live listDevices list, not a copy, at the end of a scan.
        /// </summary>
        public delegate void BluetoothScanEvents(BluetoothHelper helper, LinkedList<BluetoothDevice> nearbyDevices);
        /// <summary>
        /// The byte array is a fresh copy of exactly the received size, and the characteristic is a
        /// new object built from the polled uuids.
        /// </summary>
        public delegate void BluetoothLEDataEvent(BluetoothHelper helper, byte[] value, BluetoothHelperCharacteristic characteristic);
        public delegate void BluetoothServiceEvent(BluetoothHelper helper, string service);
        public delegate void BluetoothCharacteristicEvent(BluetoothHelper helper, string service, string characteristic);
        public delegate void BluetoothDescriptorEvent(BluetoothHelper helper, string service, string characteristic, string descriptor);

        /// <summary>
        /// Scan results shared by all helpers. Connect resolves its device against this list, and
        /// ScanNearbyDevices skips any device whose id is already in it, including devices kept
        /// from earlier scans.
        /// </summary>
        private static LinkedList<BluetoothDevice> listDevices = new LinkedList<BluetoothDevice>();
        /// <summary>
        /// Per-id state for ScanNearbyDevices, keyed by the backend's device id. The start of a
        /// scan clears the ids, the connectable flags and the appearances, while names, RSSI values
        /// and advertised services carry over from earlier scans.
        /// </summary>
        private static List<string> deviceIds = new List<string>();
        private static Dictionary<string, string> deviceName = new Dictionary<string, string>();
        private static Dictionary<string, bool> deviceIsConnectable = new Dictionary<string, bool>();
        private static Dictionary<string, UInt16> deviceAppearance = new Dictionary<string, UInt16>();
        private static Dictionary<string, int> deviceRSSI = new Dictionary<string, int>();
        private static Dictionary<string, string> deviceSServc = new Dictionary<string, string>();
        // Concurrent: the sync thread walks it while the main thread adds and removes instances.
        protected static ConcurrentDictionary<int, BluetoothHelper> instances = new ConcurrentDictionary<int, BluetoothHelper>();
        // Guards listDevices (fed from the main thread, read by the connect thread) and openHelpers.
        private static readonly object listLock = new object();
        // Helpers not yet closed: the sync thread serves them all, and the backend quits with the last.
        private static int openHelpers;
        /// <summary>
        /// The next key GetNewInstance hands out. It only ever grows, so keys freed by Disconnect
        /// are never reused.
        /// </summary>
        protected static int numbInstances = 0;
        /// <summary>
        /// Non-null while a thread scan runs. ScanNearbyDevices refuses to start while it is set,
        /// and the scan clears it when it finishes.
        /// </summary>
        private static Thread scanThread;
        /// <summary>
        /// Non-null while a thread connect runs; Connect refuses to start while it is set.
        /// </summary>
        private static Thread connectThread;
        /// <summary>
        /// The single sync thread shared by all helpers off Android. SyncData sets it back to null
        /// when it exits, so the next constructor can start a new one.
        /// </summary>
        private static Thread syncDataThread;
        /// <summary>
        /// This helper's key in instances. Scan and connect callbacks look the helper up again
        /// through this key before passing it on.
        /// </summary>
        private int instanceIndex;
        /// <summary>
        /// Written by the sync loop whenever the backend reports a change, and set to true after a
        /// successful service discovery.
        /// </summary>
        protected bool isConnected = false;
        /// <summary>
        /// Passed to Impl.ScanServices at connect time.
        /// </summary>
        protected bool flagPair = false;

        /// <summary>
        /// The target device. While its DeviceID is empty, a connect takes the id of the first
        /// listDevices entry with the same name.
        /// </summary>
        private BluetoothDevice device = new BluetoothDevice();
        /// <summary>
        /// Rebuilt by every connect. WriteCharacteristic looks up the target service and
        /// characteristic here, so writes only find a match after discovery.
        /// </summary>
        private List<BluetoothHelperService> deviceServices = new List<BluetoothHelperService>();

        /// <summary>
        /// Subscription requests recorded before connecting. Discovery subscribes every
        /// characteristic whose uuids contain one of these names.
        /// </summary>
        private List<BluetoothHelperCharacteristic> userSubscribeCharacteristic =
            new List<BluetoothHelperCharacteristic>();

        /// <summary>
        /// Writes from all helpers. Each item carries its device id, and the sync loop sends one
        /// item per pass, and only while at least one helper is connected.
        /// </summary>
        private static ConcurrentQueue<BLEData> sendQueue = new ConcurrentQueue<BLEData>();

        public static bool BLE = false;
        /// <summary>
        /// True while a scan runs. StopScan clears it, and the scan loop breaks at its next report.
        /// </summary>
        private static bool flagScan = false;
        /// <summary>
        /// Cancelled by Close. Every loop this helper started checks _ct and exits at its next
        /// check.
        /// </summary>
        private CancellationTokenSource _cts;
        private CancellationToken _ct;
        /// <summary>
        /// Makes Close run only once per helper.
        /// </summary>
        private bool _closed;

        //Events
        public event BluetoothEvents OnDataReceived,
            OnConnectionFailed,
            OnConnected,
            OnConnectionChanged;

        public event BluetoothDescriptorEvent OnDescriptorNotFound;
        public event BluetoothFoundDeviceEvents OnFoundDevice;
        public event BluetoothScanEvents OnScanEnded;
        public event BluetoothScanDeviceEvent OnScanFoundedDevice;
        public event BluetoothLEDataEvent OnCharacteristicChanged;
        public event BluetoothServiceEvent OnServiceNotFound;
        public event BluetoothCharacteristicEvent OnCharacteristicNotFound;
        /// <summary>
        /// Protected internal, so outside code creates helpers through GetInstance or
        /// GetNewInstance, which also register them. Each construction calls Impl.Init and then
        /// starts or joins a sync loop.
        /// </summary>
        protected internal BluetoothHelper()
        {
            _cts = new CancellationTokenSource();
            _ct = _cts.Token;
            Debug.Log("BluetoothHelper: " + numbInstances);
            Impl.Init();
            // On Android each helper starts its own sync coroutine, and each of these coroutines
            // serves every registered helper. It is not counted in openHelpers.
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                SingletonMonoBehaviour<BLEManager>.Instance.StartCoroutine(SyncDataAndroid());
            }
            else
            {
                // One sync thread serves all instances because the thread field is static. Later
                // instances reuse it, and its loop exits once its first instance is cancelled and
                // every helper is closed.
                lock (listLock)
                {
                    // Counted only off Android; Close makes the matching decrement under the same
                    // condition.
                    openHelpers++;
                    if (syncDataThread == null)
                    {
                        syncDataThread = new Thread(SyncData);
                        syncDataThread.IsBackground = true;
                        syncDataThread.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first registered helper whose device name equals the argument, and a null
        /// argument matches helpers with a null name. Otherwise it creates and registers a new
        /// helper. If several helpers share a name, the one returned depends on the dictionary's
        /// enumeration order.
        /// </summary>
        public static BluetoothHelper GetInstance(string deviceName = null)
        {
            foreach (KeyValuePair<int, BluetoothHelper> b in instances)
                if (b.Value.getDeviceName() == deviceName)
                {
                    return b.Value;
                }

            return GetNewInstance(deviceName);
        }

        /// <summary>
        /// Returns null for keys that were never handed out and for helpers that Disconnect has
        /// removed.
        /// </summary>
        public static BluetoothHelper GetInstanceById(int id)
        {
            foreach (KeyValuePair<int, BluetoothHelper> b in instances)
                if (b.Key == id)
                {
                    return b.Value;
                }

            return null;
        }

        /// <summary>
        /// The key is read before construction, and the counter grows only after the helper is
        /// stored. The first call takes key 0 and leaves numbInstances at 1; the second takes key
        /// 1.
        /// </summary>
        public static BluetoothHelper GetNewInstance(string deviceName = null)
        {
            var newKey = numbInstances;
            var newInstance = new BluetoothHelper();
            newInstance.setDeviceName(deviceName);
            newInstance.setInstanceIndex(newKey);
            // The constructor has already started or joined the sync loop, but the loop only sees
            // this helper once it is stored here.
            instances[newKey] = newInstance;
            numbInstances++;
            return instances[newKey];
        }

        protected void setInstanceIndex(int index)
        {
            this.instanceIndex = index;
        }

        public void setDeviceAddress(string deviceAddress)
        {
            this.device.DeviceAddress = deviceAddress;
        }

        public void setDeviceName(string deviceName)
        {
            this.device.DeviceName = deviceName;
        }

        public void setDeviceId(string deviceId)
        {
            this.device.DeviceID = deviceId;
        }

        public string getDeviceAddress()
        {
            return this.device.DeviceAddress;
        }

        public string getDeviceName()
        {
            return this.device.DeviceName;
        }

        public string getDeviceId()
        {
            return this.device.DeviceID;
        }

        public string getCategory()
        {
            return this.device.Category;
        }

        public string getGenericCategory()
        {
            return this.device.GenericCategory;
        }


        public void setPairFlag(bool pair)
        {
            this.flagPair = pair;
        }

        public bool IsConnected()
        {
            return this.isConnected;
        }

        public LinkedList<BluetoothDevice> getPairedDevicesList()
        {
            return new LinkedList<BluetoothDevice>();
        }

        /// <summary>
        /// Returns the live list. The next connect clears and refills it.
        /// </summary>
        public List<BluetoothHelperService> getGattServices()
        {
            return this.deviceServices;
        }

        public static void ClearListDevices()
        {
            lock (listLock) listDevices.Clear();
        }

        /// <summary>
        /// Adds without checking for duplicates; CheckDeviceWithSameIdExist finds an entry with the
        /// same DeviceID.
        /// </summary>
        public static void FeedDevice(BluetoothDevice device)
        {
            lock (listLock) listDevices.AddLast(device);
        }

        public static void RemoveDevice(BluetoothDevice device)
        {
            lock (listLock) listDevices.Remove(device);
        }


        /// <summary>
        /// Returns the first entry with the same DeviceID, or null if there is none.
        /// </summary>
        public static BluetoothDevice CheckDeviceWithSameIdExist(BluetoothDevice device)
        {
            lock (listLock) return listDevices.FirstOrDefault((item) => item.DeviceID == device.DeviceID);
        }

        /// <summary>
        /// The copy is made under the lock, so Connect's background thread can walk it while the
        /// main thread feeds or removes devices.
        /// </summary>
        private static List<BluetoothDevice> ListDevicesSnapshot()
        {
            lock (listLock) return listDevices.ToList();
        }

        /// <summary>
        /// An async stream of connectable, named devices. A thread-pool worker runs back-to-back
        /// scan sessions and queues a copy of each qualifying device once per session, and the
        /// consumer loop yields whatever is queued, then gives up control with Task.Yield. The
        /// stream and the worker both run until the token is cancelled. Because deduplication
        /// resets with each session, a device seen again in a later session is yielded again.
        /// </summary>
        public static async IAsyncEnumerable<BluetoothDevice> ScanDevicesAsync(
            [EnumeratorCancellation] CancellationToken cancellationToken = default)
        {
            var bluetoothDevices = new ConcurrentQueue<BluetoothDevice>();

            // Shows a popup once, then waits below until Bluetooth comes on; cancellation during
            // the wait ends the stream without items.
            if (!Impl.IsBluetoothOn())
            {
                UIPopupManager.CreatePopupByName<UIPopupBase>("PopupOnlyOK", "BluetoothをONにしてください", null)
                    .SetTitle("接続状態(ON/OFF)を確認");
            }

            while (!Impl.IsBluetoothOn())
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    yield break;
                }

                await Task.Yield();
            }

            // Not awaited. The worker runs on its own until the token is cancelled, and its
            // finally block stops the backend scan.
            Task.Run(() =>
            {
                try
                {
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        // Fresh for each session: deviceMap merges partial reports per id, and
                        // _pushedDevices keeps each device from being queued twice within the
                        // session.
                        var deviceMap = new Dictionary<string, BluetoothDevice>();
                        var _pushedDevices = new HashSet<BluetoothDevice>();
                        Impl.StartDeviceScan();
                        while (!cancellationToken.IsCancellationRequested)
                        {
                            DeviceUpdate res;
                            // A finished session leaves this loop, so the outer loop starts a new
                            // one. Empty ids are ignored.
                            if (Impl.PollDevice(out res, true) == ScanStatus.FINISHED)
                            {
                                break;
                            }

                            if (!String.IsNullOrEmpty(res.id))
                            {
                                try
                                {
                                    // The first report for an id creates the entry from whatever
                                    // fields that report carried. Later reports only change the
                                    // fields they flag as updated.
                                    if (!deviceMap.ContainsKey(res.id))
                                    {
                                        deviceMap[res.id] = new BluetoothDevice(res.name, res.id, res.appearance,
                                            res.rssi, res.srvc);
                                    }

                                    var device = deviceMap[res.id];
                                    // RSSI keeps updating after a device is pushed, but the copy
                                    // already queued does not see the change.
                                    if (res.isRssiUpdated)
                                    {
                                        device.Rssi = res.rssi;
                                    }

                                    // Once a device is pushed, its name, appearance and
                                    // connectable updates are ignored for the rest of the session.
                                    if (!_pushedDevices.Contains(device))
                                    {
                                        if (res.isNameUpdated)
                                        {
                                            device.DeviceName = res.name;
                                            device.Appearance = res.appearance;
                                        }

                                        if (res.isConnectableUpdated)
                                        {
                                            device.Connectable = res.isConnectable;
                                        }

                                        // A device is queued only once it is connectable and has
                                        // both an id and a name. For example, a first report that
                                        // brings only a name leaves the device pending, and a
                                        // later report flagged isConnectableUpdated with
                                        // isConnectable true queues it.
                                        if (device.Connectable == true && !string.IsNullOrEmpty(device.DeviceID) &&
                                            !String.IsNullOrEmpty(device.DeviceName))
                                        {
                                            _pushedDevices.Add(device);
                                            // Queues a copy, so the consumer's object is separate
                                            // from the map entry that later reports keep changing.
                                            bluetoothDevices.Enqueue(new BluetoothDevice()
                                            {
                                                DeviceID = device.DeviceID,
                                                DeviceName = device.DeviceName,
                                                DeviceAddress = device.DeviceAddress,
                                                Category = device.Category,
                                                GenericCategory = device.GenericCategory,
                                                Rssi = device.Rssi,
                                                Appearance = device.Appearance,
                                            });
                                        }
                                    }
                                }
                                catch (Exception)
                                {
                                }
                            }

                            // The 1 ms sleep stops the poll loop from spinning a core at full
                            // speed.
                            Thread.Sleep(1);
                        }

                        Thread.Sleep(1);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
                finally
                {
                    UnityEngine.Debug.LogError("Stop device scan");
                    // Runs on cancellation and on any exception thrown outside the per-report
                    // catch, so the backend scan stops whichever way the worker ends.
                    Impl.StopDeviceScan();
                }
            });

            // Drains everything queued, then yields once per pass; cancellation ends the stream
            // even if devices remain queued.
            while (!cancellationToken.IsCancellationRequested)
            {
                while (bluetoothDevices.TryDequeue(out var item))
                {
                    yield return item;
                }

                await Task.Yield();
            }
        }

        private static async Task ScanAsync(ConcurrentQueue<BluetoothDevice> bluetoothDevices,
            CancellationToken cancellationToken = default)
        {
            try
            {
                UnityEngine.Debug.LogError("ScanAsync Inner");
                while (!cancellationToken.IsCancellationRequested)
                {
                    var deviceMap = new Dictionary<string, BluetoothDevice>();
                    var _pushedDevices = new HashSet<BluetoothDevice>();
                    Impl.StartDeviceScan();
                    while (!cancellationToken.IsCancellationRequested)
                    {
                        DeviceUpdate res;
                        if (Impl.PollDevice(out res, true) == ScanStatus.FINISHED)
                        {
                            break;
                        }

                        if (!String.IsNullOrEmpty(res.id))
                        {
                            try
                            {
                                if (!deviceMap.ContainsKey(res.id))
                                {
                                    deviceMap[res.id] = new BluetoothDevice(res.name, res.id, res.appearance,
                                        res.rssi, res.srvc);
                                }

                                var device = deviceMap[res.id];
                                if (res.isRssiUpdated)
                                {
                                    device.Rssi = res.rssi;
                                }

                                if (!_pushedDevices.Contains(device))
                                {
                                    if (res.isNameUpdated)
                                    {
                                        device.DeviceName = res.name;
                                        device.Appearance = res.appearance;
                                    }

                                    if (res.isConnectableUpdated)
                                    {
                                        device.Connectable = res.isConnectable;
                                    }

                                    if (device.Connectable == true && !string.IsNullOrEmpty(device.DeviceID) &&
                                        !String.IsNullOrEmpty(device.DeviceName))
                                    {
                                        _pushedDevices.Add(device);
                                        bluetoothDevices.Enqueue(new BluetoothDevice()
                                        {
                                            DeviceID = device.DeviceID,
                                            DeviceName = device.DeviceName,
                                            DeviceAddress = device.DeviceAddress,
                                            GenericCategory = device.GenericCategory,
                                            Rssi = device.Rssi,
                                            Appearance = device.Appearance,
                                        });
                                    }
                                }
                            }
                            catch (Exception e)
                            {
                                Debug.Log(e);
                            }
                        }

                        await Task.Yield();
                    }

                    await Task.Yield();
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                UnityEngine.Debug.LogError("Stop device scan");
                Impl.StopDeviceScan();
            }
        }

        /// <summary>
        /// Starts a background scan of up to 15 seconds and returns true, or returns false at once
        /// if Bluetooth is off. It throws if a scan is already running, or if it is called from a
        /// callback of the running scan.
        /// </summary>
        public bool ScanNearbyDevices()
        {
            // Scan callbacks run on the scan thread, and scanThread stays set until after
            // OnScanEnded returns, so a call from any scan callback lands here.
            if (scanThread == Thread.CurrentThread)
            {
                throw new InvalidOperationException("a new scan can not be started from a callback of the previous scan");
            }

            if ((scanThread != null))
            {
                throw new InvalidOperationException("the old scan is still running");
            }

            if (!Impl.IsBluetoothOn())
            {
                Debug.Log("Bluetooth is OFF " + BluetoothHelper.GetError());
                return false;
            }

            scanThread = new Thread(() =>
            {
                flagScan = true;
                try
                {
                    Impl.StartDeviceScan();
                }
                catch (Exception)
                {
                    // Thrown on the scan thread, so the caller of ScanNearbyDevices has already
                    // received true.
                    throw new InvalidOperationException("Start scan error, maybe bluetooth off ?");
                }

                DeviceUpdate res = new DeviceUpdate();
                // The deadline is 15000 ms after the start, in wall-clock milliseconds. A scan
                // that starts at 1,000,000 ms stops at the first report after 1,015,000 ms.
                Int64 end_time = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond + 15000;
                deviceIds.Clear();
                deviceIsConnectable.Clear();
                deviceAppearance.Clear();

                // Keeps only listed devices whose address matches one in BLEManager's
                // connectedDevices. The rest are dropped, so this scan can find and report them
                // again.
                if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null)
                {
                    listDevices = new LinkedList<BluetoothDevice>(listDevices.Where(x =>
                        SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Exists(y =>
                            y.deviceAddress == x.DeviceAddress)).ToList());
                }

                // The report is polled before the cancellation, flag and deadline checks, so these
                // checks run once per report.
                while (Impl.PollDevice(out res, true) != ScanStatus.FINISHED)
                {
                    // Cancellation returns at once, without raising OnScanEnded.
                    if (_ct.IsCancellationRequested)
                    {
                        return;
                    }

                    Int64 current_time = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
                    if (!flagScan || end_time < current_time)
                    {
                        break;
                    }

                    // Reports carrying this marker id have no usable device and are skipped.
                    if (res.id == "unkowned")
                    {
                        continue;
                    }

                    // On first sighting a device starts with an empty name and not connectable, so
                    // it cannot qualify until reports supply both.
                    if (!deviceIds.Contains(res.id))
                    {
                        deviceIds.Add(res.id);
                        deviceName[res.id] = "";
                        deviceIsConnectable[res.id] = false;
                    }

                    // Name, connectable and RSSI updates trigger the checks below; a report that
                    // only updates services does not.
                    bool update = false;
                    if (res.isNameUpdated)
                    {
                        deviceName[res.id] = res.name;
                        deviceAppearance[res.id] = res.appearance;
                        update = true;
                    }

                    if (res.isConnectableUpdated)
                    {
                        deviceIsConnectable[res.id] = res.isConnectable;
                        update = true;
                    }

                    if (res.isRssiUpdated)
                    {
                        deviceRSSI[res.id] = res.rssi;
                        update = true;
                    }

                    if (res.isServiceUpdated)
                    {
                        deviceSServc[res.id] = res.srvc;
                    }

                    if (update == true)
                    {
                        string id = res.id;
                        // Unnamed or non-connectable devices wait for a later report.
                        if (deviceName[res.id] == String.Empty || deviceIsConnectable[id] == false)
                        {
                            continue;
                        }

                        // Deduplicates against listDevices, which may already hold devices kept
                        // from earlier scans or fed in from outside.
                        bool check = false;
                        foreach (var a in listDevices)
                        {
                            if (a.DeviceID == id)
                            {
                                check = true;
                                break;
                            }
                        }

                        // RSSI must also have been seen. For example, a named, connectable device
                        // whose RSSI has not been reported yet is listed at the first later report
                        // that flags isRssiUpdated.
                        if (check == false && deviceRSSI.ContainsKey(id))
                        {
                            Debug.Log("Service " + (deviceSServc.ContainsKey(id) ? deviceSServc[id] : ""));
                            // The advertised service falls back to an empty string when none was
                            // reported.
                            var newDevice = new BluetoothDevice(deviceName[id], id, deviceAppearance[id],
                                deviceRSSI[id], deviceSServc.ContainsKey(id) ? deviceSServc[id] : "");
                            Debug.Log(String.Format("Device: {0}, mac {1}, rssi: {2} ,category: {3}, generic: {4}",
                                newDevice.DeviceName, newDevice.DeviceAddress, newDevice.Rssi, newDevice.Category,
                                newDevice.GenericCategory));
                            listDevices.AddLast(newDevice);

                            // Runs on the scan thread; handlers that touch Unity objects must pass
                            // the work to the main thread.
                            OnScanFoundedDevice?.Invoke(instances[instanceIndex], newDevice);
                        }
                    }
                }

                // Passes the live list. scanThread is cleared only after the handler returns,
                // which is why a new scan cannot start from OnScanEnded.
                flagScan = false;
                OnScanEnded?.Invoke(instances[instanceIndex], listDevices);
                scanThread = null;
            });
            // A background thread does not keep the process alive on exit.
            scanThread.IsBackground = true;
            scanThread.Start();
            return true;
        }

        /// <summary>
        /// Runs the scan as a coroutine on BLEManager, so the scan callbacks run on Unity's main
        /// thread. Unlike ScanNearbyDevices, it has no guard against overlapping scans.
        /// </summary>
        public bool ScanNearbyDevicesOnAndroid()
        {
            if (!Impl.IsBluetoothOn())
            {
                Debug.Log("Bluetooth is OFF " + GetError());
                return false;
            }

            SingletonMonoBehaviour<BLEManager>.Instance.StartCoroutine(ScanNearbyDevicesCoroutine());
            return true;
        }

        /// <summary>
        /// Follows the same per-report rules as the thread scan, but yields one frame after each
        /// poll, so a single report is handled per frame and the deadline is checked after the
        /// yield. At the end it also calls StopScan before raising OnScanEnded.
        /// </summary>
        public IEnumerator ScanNearbyDevicesCoroutine()
        {
            flagScan = true;
            try
            {
                Impl.StartDeviceScan();
            }
            catch (Exception e)
            {
                // Includes the backend's exception message, which the thread version drops.
                throw new InvalidOperationException("Start scan error, maybe bluetooth off ? " + e.Message);
            }

            DeviceUpdate res = new DeviceUpdate();
            Int64 end_time = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond + 15000;
            deviceIds.Clear();
            deviceIsConnectable.Clear();
            deviceAppearance.Clear();

            if (SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices != null)
            {
                listDevices = new LinkedList<BluetoothDevice>(listDevices.Where(x =>
                    SingletonMonoBehaviour<BLEManager>.Instance.connectedDevices.Exists(y =>
                        y.deviceAddress == x.DeviceAddress)).ToList());
            }

            // The report is polled before the frame yield, so it is handled one frame after it was
            // read.
            while (Impl.PollDevice(out res, true) != ScanStatus.FINISHED)
            {
                if (_ct.IsCancellationRequested)
                {
                    yield break;
                }

                yield return null;

                Int64 current_time = DateTime.Now.Ticks / System.TimeSpan.TicksPerMillisecond;
                if (!flagScan || end_time < current_time)
                {
                    break;
                }

                if (res.id == "unkowned")
                {
                    continue;
                }

                if (!deviceIds.Contains(res.id))
                {
                    deviceIds.Add(res.id);
                    deviceName[res.id] = "";
                    deviceIsConnectable[res.id] = false;
                }

                bool update = false;
                if (res.isNameUpdated)
                {
                    deviceName[res.id] = res.name;
                    deviceAppearance[res.id] = res.appearance;
                    update = true;
                }

                if (res.isConnectableUpdated)
                {
                    deviceIsConnectable[res.id] = res.isConnectable;
                    update = true;
                }

                if (res.isRssiUpdated)
                {
                    deviceRSSI[res.id] = res.rssi;
                    update = true;
                }

                if (res.isServiceUpdated)
                {
                    deviceSServc[res.id] = res.srvc;
                }

                if (update == true)
                {
                    string id = res.id;
                    if (deviceName[res.id] == String.Empty || deviceIsConnectable[id] == false)
                    {
                        continue;
                    }

                    bool check = false;
                    foreach (var a in listDevices)
                    {
                        if (a.DeviceID == id)
                        {
                            check = true;
                            break;
                        }
                    }

                    if (check == false && deviceRSSI.ContainsKey(id))
                    {
                        Debug.Log("Service " + (deviceSServc.ContainsKey(id) ? deviceSServc[id] : ""));
                        var newDevice = new BluetoothDevice(deviceName[id], id, deviceAppearance[id],
                            deviceRSSI[id], deviceSServc.ContainsKey(id) ? deviceSServc[id] : "");
                        Debug.Log(String.Format("Device: {0}, mac {1}, rssi: {2} ,category: {3}, generic: {4}",
                            newDevice.DeviceName, newDevice.DeviceAddress, newDevice.Rssi, newDevice.Category,
                            newDevice.GenericCategory));
                        listDevices.AddLast(newDevice);

                        OnScanFoundedDevice?.Invoke(instances[instanceIndex], newDevice);
                    }
                }
            }

            flagScan = false;
            // The thread scan does not make this call; here the backend scan is stopped before
            // OnScanEnded fires.
            StopScan();
            OnScanEnded?.Invoke(instances[instanceIndex], listDevices);
        }

        /// <summary>
        /// Clearing the flag makes a running scan loop break at its next report, and the backend is
        /// told to stop at once.
        /// </summary>
        public void StopScan()
        {
            flagScan = false;
            Impl.StopDeviceScan();
        }

        /// <summary>
        /// Only records the request for the next connect and subscribes nothing now. A request with
        /// the same service and name as an existing one is ignored.
        /// </summary>
        public void Subscribe(BluetoothHelperCharacteristic characteristic)
        {
            foreach (var element in userSubscribeCharacteristic)
            {
                if (element.getService() == characteristic.getService() &&
                    element.getName() == characteristic.getName())
                {
                    return;
                }
            }

            userSubscribeCharacteristic.Add(characteristic);
        }

        /// <summary>
        /// Subscribes at once on the resolved device, with up to three attempts 50 ms apart. An
        /// attempt succeeds only if the call returns true and GetError reports "Ok". The sleep also
        /// follows the last failure, so three failures block the caller for 150 ms before it gets
        /// false, while failing twice and then succeeding returns true after 100 ms.
        /// </summary>
        public bool Subscribe(string serviceUuids, string characteristicUuids)
        {
            const int sub_try = 3;
            for (int i = 0; i < sub_try; i++)
            {
                var successful = Impl.SubscribeCharacteristic(getDeviceId(), serviceUuids, characteristicUuids);

                if (GetError() != "Ok" || !successful)
                {
                    Debug.Log("Subcribed failed: " + GetError() + " to " + serviceUuids + ":" + characteristicUuids);
                }
                else if (successful)
                {
                    Debug.Log("Subcribed success to " + serviceUuids + ":" + characteristicUuids);
                    return true;
                }

                Thread.Sleep(50);
            }

            return false;
        }

        /// <summary>
        /// The shared sync loop. Each pass sleeps 25 ms and syncs every helper's isConnected with
        /// the backend, raising OnConnectionChanged on each change. If any helper is connected, it
        /// then sends one queued write, sleeps another 25 ms and dispatches one polled
        /// notification. All events fire on this thread.
        /// </summary>
        private void SyncData(object obj)
        {
            //Thread particular loop
            while (true)
            {
                // The loop reads the token of the helper that started it. After that helper is
                // closed, the loop keeps serving the others until openHelpers reaches zero.
                if (_ct.IsCancellationRequested)
                {
                    lock (listLock)
                    {
                        if (openHelpers == 0)
                        {
                            // Cleared under the same lock that the constructor uses to check it,
                            // so a later helper starts a new thread, not one that is exiting.
                            syncDataThread = null;
                            return;
                        }
                    }
                }

                Thread.Sleep(25);
                bool anyConnected = false;
                foreach (KeyValuePair<int, BluetoothHelper> h in instances)
                {
                    string deviceId = h.Value.getDeviceId();
                    // Helpers without a resolved device id are skipped.
                    if (deviceId == "")
                    {
                        continue;
                    }

                    bool connected = Impl.IsConnected(deviceId);
                    if (connected != h.Value.isConnected)
                    {
                        h.Value.isConnected = connected;
                        h.Value.OnConnectionChanged?.Invoke(h.Value);
                    }

                    if (connected)
                    {
                        anyConnected = true;
                    }
                }

                if (anyConnected)
                {
                    BLEData data;
                    // With two 25 ms sleeps per pass, writes leave at about one per 50 ms; ten
                    // queued writes take about half a second.
                    if (sendQueue.TryDequeue(out data))
                    {
                        Impl.SendData(data, false);
                    }

                    Thread.Sleep(25);
                    BLEData res;
                    if (Impl.PollData(out res, false) == true)
                    {
                        // Reports carrying the marker id are dropped.
                        if (res.deviceId != "unkowned")
                        {
                            // Only logs; the data is still delivered if the buffer holds it.
                            if (res.size > 512) Debug.Log("Package too large.");
                            // Copies exactly size bytes, and only when the buffer actually holds
                            // that many. A 20-byte notification in a 512-byte buffer becomes a
                            // 20-byte array.
                            if (res.buf != null && res.size >= 0 && res.size <= res.buf.Length)
                            {
                                var value = new byte[res.size];
                                Array.Copy(res.buf, 0, value, 0, res.size);
                                // Every helper registered with this device id gets the same byte
                                // array, each with its own characteristic object.
                                foreach (KeyValuePair<int, BluetoothHelper> h in instances)
                                {
                                    if (h.Value.getDeviceId() == res.deviceId)
                                    {
                                        var characteristic =
                                            new BluetoothHelperCharacteristic(res.characteristicUuid, res.serviceUuid);
                                        h.Value.OnCharacteristicChanged?.Invoke(h.Value, value, characteristic);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //Thread particular loop finished
        }

        /// <summary>
        /// The coroutine twin of SyncData for Android. It waits 0.1 s where SyncData sleeps 25 ms,
        /// and it ends as soon as this helper's token is cancelled. It runs on the main thread, so
        /// its events do too.
        /// </summary>
        private IEnumerator SyncDataAndroid()
        {
            //Thread particular loop

            while (true)
            {
                if (_ct.IsCancellationRequested)
                {
                    yield break;
                }

                yield return new WaitForSeconds(0.1f);
                bool anyConnected = false;
                foreach (KeyValuePair<int, BluetoothHelper> h in instances)
                {
                    string deviceId = h.Value.getDeviceId();
                    if (deviceId == "")
                    {
                        continue;
                    }

                    bool connected = Impl.IsConnected(deviceId);
                    if (connected != h.Value.isConnected)
                    {
                        h.Value.isConnected = connected;
                        h.Value.OnConnectionChanged?.Invoke(h.Value);
                    }

                    if (connected)
                    {
                        anyConnected = true;
                    }
                }

                if (anyConnected)
                {
                    BLEData data;
                    if (sendQueue.TryDequeue(out data))
                    {
                        Impl.SendData(data, false);
                    }

                    yield return new WaitForSeconds(0.1f);
                    BLEData res;
                    if (Impl.PollData(out res, false) == true)
                    {
                        if (res.deviceId != "unkowned")
                        {
                            if (res.size > 512) Debug.Log("Package too large.");
                            if (res.buf != null && res.size >= 0 && res.size <= res.buf.Length)
                            {
                                var value = new byte[res.size];
                                Array.Copy(res.buf, 0, value, 0, res.size);
                                foreach (KeyValuePair<int, BluetoothHelper> h in instances)
                                {
                                    if (h.Value.getDeviceId() == res.deviceId)
                                    {
                                        var characteristic =
                                            new BluetoothHelperCharacteristic(res.characteristicUuid, res.serviceUuid);
                                        h.Value.OnCharacteristicChanged?.Invoke(h.Value, value, characteristic);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            //Thread particular loop finished
        }

        /// <summary>
        /// Connects on a background thread. If the sync loop already shows the helper connected, it
        /// only raises OnConnected. Otherwise it resolves the device from a snapshot of
        /// listDevices, discovers every service and characteristic, subscribes the recorded
        /// requests and finally raises OnConnected or OnConnectionFailed. Events fire on the
        /// connect thread.
        /// </summary>
        public void Connect()
        {
            // Connect callbacks run on connectThread, and the field is still set while they run.
            if (connectThread == Thread.CurrentThread)
            {
                throw new InvalidOperationException(
                    "a new connect can not be started from a callback of the previous scan");
            }

            if (connectThread != null)
            {
                throw new InvalidOperationException("the old connect is still running");
            }

            connectThread = new Thread(() =>
            {
                if (isConnected)
                {
                    OnConnected?.Invoke(instances[instanceIndex]);
                    connectThread = null;
                    return;
                }

                {
                    bool f = false;
                    foreach (BluetoothDevice i in ListDevicesSnapshot())
                    {
                        Debug.LogError("listDevices - id: " + i.DeviceID + " - name: " + i.DeviceName);
                        // Name matching applies only while no id is set. The first entry with the
                        // same name wins; its id, appearance and generic category are copied, and
                        // OnFoundDevice fires. For example, a helper created with name "X" takes
                        // the id of the first listed device named "X".
                        if (device.DeviceID == "" && device.DeviceName == i.DeviceName)
                        {
                            device.DeviceID = i.DeviceID;
                            device.Appearance = i.Appearance;
                            device.GenericCategory = i.GenericCategory;
                            f = true;
                            OnFoundDevice?.Invoke(instances[instanceIndex], i);
                            break;
                        }

                        // A helper that already has an id connects only if a listed device has
                        // that id.
                        if (device.DeviceID == i.DeviceID)
                        {
                            f = true;
                            break;
                        }
                    }

                    // With no match, the connect fails before any backend call and frees
                    // connectThread for a retry.
                    if (!f)
                    {
                        OnConnectionFailed?.Invoke(instances[instanceIndex]);
                        connectThread = null;
                        return;
                    }

                    Debug.Log(device.DeviceID + " Retrieving ble profile... category: " + device.Category +
                              " - genericcategory: " + device.GenericCategory);

                    // Cleared first, so a repeated connect does not duplicate services.
                    deviceServices.Clear();
                    Impl.ScanServices(device.DeviceID, flagPair);
                    Service serv;
                    ScanStatus stat;
                    // Discovery is nested: each service's characteristics are fully polled before
                    // the next service is polled.
                    while ((stat = Impl.PollService(out serv, true)) != ScanStatus.FINISHED)
                    {
                        // Cancellation stops discovery without raising either event.
                        if (_ct.IsCancellationRequested)
                        {
                            return;
                        }

                        if (serv.uuid != "unkowned")
                        {
                            var bleService = new BluetoothHelperService(serv.uuid);
                            Impl.ScanCharacteristics(device.DeviceID, serv.uuid);
                            Characteristic charac;
                            while (Impl.PollCharacteristic(out charac, true) != ScanStatus.FINISHED)
                            {
                                if (_ct.IsCancellationRequested)
                                {
                                    return;
                                }

                                if (charac.uuid != "unkowned")
                                {
                                    var bleCharact = new BluetoothHelperCharacteristic(charac.uuid, serv.uuid);
                                    bleService.addCharacteristic(bleCharact);
                                    foreach (var subs in userSubscribeCharacteristic)
                                    {
                                        // Matching is by substring, so a short uuid such as "ffe1"
                                        // matches a full one such as
                                        // "0000ffe1-0000-1000-8000-00805f9b34fb". One
                                        // characteristic can also satisfy several requests.
                                        if (charac.uuid.Contains(subs.getName()) &&
                                            serv.uuid.Contains(subs.getService()))
                                        {
                                            // A failed subscription is only logged and does not
                                            // fail the connect by itself.
                                            var successful = Impl.SubscribeCharacteristic(device.DeviceID, serv.uuid,
                                                charac.uuid);

                                            if (GetError() != "Ok" || !successful)
                                            {
                                                Debug.Log("Subcribed failed: " + GetError() + " to " +
                                                          subs.getService() + ":" + subs.getName());
                                            }
                                            else if (successful)
                                            {
                                                Debug.Log(">> Subcribed success to " + subs.getService() + ":" +
                                                          subs.getName());
                                            }
                                        }
                                    }
                                }
                            }

                            deviceServices.Add(bleService);
                            // Pauses 50 ms between services.
                            Thread.Sleep(50);
                        }
                    }

                    // The outcome depends only on the backend's last error message after
                    // discovery.
                    if (GetError() != "Ok")
                    {
                        Debug.Log("Connection failed: " + GetError());
                        OnConnectionFailed?.Invoke(instances[instanceIndex]);
                    }
                    else
                    {
                        // OnConnected fires before isConnected is set, so a handler that calls
                        // IsConnected sees false.
                        OnConnected?.Invoke(instances[instanceIndex]);
                        isConnected = true;
                    }
                }

                connectThread = null;
            });
            connectThread.IsBackground = true;
            connectThread.Start();
        }

        /// <summary>
        /// Runs the connect as a coroutine on BLEManager. Unlike Connect, it has no guard against
        /// overlapping connects.
        /// </summary>
        public void ConnectOnAndroid()
        {
            SingletonMonoBehaviour<BLEManager>.Instance.StartCoroutine(ConnectOnAndroidCoroutine());
        }

        /// <summary>
        /// Follows the same logic as Connect on the main thread. It iterates listDevices directly,
        /// not a snapshot, and yields one frame after each service where Connect sleeps 50 ms.
        /// </summary>
        public IEnumerator ConnectOnAndroidCoroutine()
        {
            if (isConnected)
            {
                OnConnected?.Invoke(instances[instanceIndex]);
                connectThread = null;
                yield break;
            }

            bool f = false;
            foreach (BluetoothDevice i in listDevices)
            {
                Debug.LogError("listDevices - id: " + i.DeviceID + " - name: " + i.DeviceName);
                if (device.DeviceID == "" && device.DeviceName == i.DeviceName)
                {
                    device.DeviceID = i.DeviceID;
                    device.Appearance = i.Appearance;
                    device.GenericCategory = i.GenericCategory;
                    f = true;
                    OnFoundDevice?.Invoke(instances[instanceIndex], i);
                    break;
                }

                if (device.DeviceID == i.DeviceID)
                {
                    f = true;
                    break;
                }
            }

            if (!f)
            {
                OnConnectionFailed?.Invoke(instances[instanceIndex]);
                yield break;
            }

            Debug.Log(device.DeviceID + " Retrieving ble profile... category: " + device.Category +
                      " - genericcategory: " + device.GenericCategory);

            deviceServices.Clear();
            Impl.ScanServices(device.DeviceID, flagPair);
            Service serv;
            ScanStatus stat;
            while ((stat = Impl.PollService(out serv, true)) != ScanStatus.FINISHED)
            {
                if (_ct.IsCancellationRequested)
                {
                    yield break;
                }

                if (serv.uuid != "unkowned")
                {
                    var bleService = new BluetoothHelperService(serv.uuid);
                    Impl.ScanCharacteristics(device.DeviceID, serv.uuid);
                    Characteristic charac;
                    while (Impl.PollCharacteristic(out charac, true) != ScanStatus.FINISHED)
                    {
                        if (_ct.IsCancellationRequested)
                        {
                            yield break;
                        }

                        if (charac.uuid != "unkowned")
                        {
                            var bleCharact = new BluetoothHelperCharacteristic(charac.uuid, serv.uuid);
                            Debug.Log("BluetoothHelperCharacteristic haha - cuuid: " + charac.uuid + " - service uuid: " +
                                      serv.uuid);
                            bleService.addCharacteristic(bleCharact);
                            foreach (var subs in userSubscribeCharacteristic)
                            {
                                Debug.Log("BluetoothHelperCharacteristic -service: " + subs.getService() + " - name: " +
                                          subs.getName());
                                // Same substring rule as Connect: a request matches when the
                                // discovered uuids contain its name and service.
                                if (charac.uuid.Contains(subs.getName()) && serv.uuid.Contains(subs.getService()))
                                {
                                    var successful = Impl.SubscribeCharacteristic(device.DeviceID, serv.uuid,
                                        charac.uuid);

                                    if (GetError() != "Ok" || !successful)
                                    {
                                        Debug.Log("Subcribed failed: " + GetError() + " to " + subs.getService() + ":" +
                                                  subs.getName());
                                    }
                                    else if (successful)
                                    {
                                        Debug.Log(">> Subcribed success to " + subs.getService() + ":" +
                                                  subs.getName());
                                    }
                                }
                            }
                        }
                    }

                    deviceServices.Add(bleService);
                    yield return null;
                }
            }

            // As in Connect, OnConnected fires before isConnected becomes true.
            if (GetError() != "Ok")
            {
                Debug.Log("Connection failed: " + GetError());
                OnConnectionFailed?.Invoke(instances[instanceIndex]);
            }
            else
            {
                OnConnected?.Invoke(instances[instanceIndex]);
                isConnected = true;
            }
        }

        /// <summary>
        /// Tells the backend to disconnect and removes the helper from instances, so the sync loops
        /// stop tracking it and GetInstanceById returns null for it. It neither cancels the token
        /// nor counts the helper as closed; Close does both.
        /// </summary>
        public void Disconnect()
        {
            Impl.Disconnect(getDeviceId());
            Debug.Log("Disconnect: " + getDeviceId());
            instances.TryRemove(instanceIndex, out _);
        }

        /// <summary>
        /// Copies the value into a 512-byte buffer with size as a short. Array.Copy throws for
        /// values longer than 512 bytes. The write is queued for the first discovered
        /// characteristic whose service and characteristic uuids contain the requested ones. If
        /// none matches, it only logs.
        /// </summary>
        public void WriteCharacteristic(BluetoothHelperCharacteristic characteristic, byte[] value)
        {
            BLEData serialData = new BLEData();
            serialData.buf = new byte[512];
            serialData.size = (short) value.Length;
            Array.Copy(value, 0, serialData.buf, 0, serialData.size);
            serialData.deviceId = getDeviceId();

            foreach (BluetoothHelperService s in deviceServices)
            {
                foreach (BluetoothHelperCharacteristic c in s.getCharacteristics())
                {
                    // Substring matching on both uuids, as at subscription time; the first match
                    // in discovery order is used.
                    if (c.getName().Contains(characteristic.getName()) &&
                        s.getName().Contains(characteristic.getService()))
                    {
                        serialData.serviceUuid = s.getName();
                        serialData.characteristicUuid = c.getName();
                        // Queued, not sent: the sync loop sends it on a later pass, and only while
                        // some helper is connected.
                        sendQueue.Enqueue(serialData);
                        return;
                    }
                }
            }

            Debug.Log("Not found service in device " + characteristic.getService() + ":" + characteristic.getName());
        }

        public void ReadCharacteristic(BluetoothHelperCharacteristic characteristic)
        {
        }

        public void Close()
        {
            // Close runs once per instance. It ends this instance's connection; the native layer
            // quits with the last open instance, so closing one device leaves the others connected.
            if (_closed) return;
            Debug.LogError("Close! " + _closed);
            _closed = true;
            // Only a helper with a resolved device id has a connection to end.
            if (getDeviceId() != "") Impl.Disconnect(getDeviceId());
            lock (listLock)
            {
                // The decrement mirrors the constructor's increment, so both update openHelpers
                // under the same condition.
                if (Application.platform != RuntimePlatform.Android) openHelpers--;
                if (openHelpers == 0) Impl.Quit();
            }

            // Thread.Abort throws on .NET: the threads of this instance end at their next check
            // of its cancellation token.
            _cts.Cancel();
            this.isConnected = false;
        }

        /// <summary>
        /// Returns the backend's last error message. Callers treat "Ok" as success.
        /// </summary>
        public static string GetError()
        {
            ErrorMessage lastError;
            Impl.GetError(out lastError);
            return lastError.msg;
        }


        //IDisposable
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposing with true runs Close, which has its own guard; _disposed stops repeated
        /// Dispose calls from reaching it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                Close();
            }

            _disposed = true;
        }

        private bool _disposed;
    }
}
