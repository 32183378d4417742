/*
 * Owns a list of BLEDevices and drives all of them from one Unity coroutine, DeviceManagerHandle,
 * which runs every 0.1 s. AddDevice, RemoveDevice, ScanDevice and the found-device hook only queue
 * work or set flags. On each tick the coroutine applies at most one add, one removal and one
 * found-device callback, and it raises OnConnectionChanged when a device's status differs from the
 * one last seen. Scans, scan-result delivery, reconnects, reads and commands run only while no
 * device holds its lock. GetData and SetData pass data to or from connected FTMS and AFB6119
 * devices.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using UnityEngine;
using System;
using ArduinoBluetoothAPI;
using Cysharp.Threading.Tasks;

namespace BluetoothDevicesAPI
{
    public class BluetoothDevicesManager : IDisposable
    {
        /// <summary>
        /// Status values compared with BLEDevices.GetConnStatus.
        /// </summary>
        public const int DEVICE_DISCONNECT = 0;
        public const int DEVICE_CONNECTING = 1;
        public const int DEVICE_CONNECTED = 2;
        private const int APP_EVENT_NONE = 0;
        private const int APP_EVENT_SCAN = 1;

        public delegate void ConnEventFn(BLEDevices device);

        /// <summary>
        /// Set to APP_EVENT_SCAN by ScanDevice; the coroutine resets it once it has started the
        /// scan.
        /// </summary>
        private int app_event = APP_EVENT_NONE;
        public event ConnEventFn OnConnectionChanged;

        private struct DeviceMapping
        {
            public string name;
            public BLE_DEVICE type;
        }

        public delegate void ScanEndedFn(List<BluetoothDevice> devices);
        public delegate void ScanFoundDeviceFn(BluetoothDevice device);

        /// <summary>
        /// Name fragments matched by substring against the requested name, and the first match
        /// wins. Only the AFB6119 and AFB6319 entries change which class AddDevice creates; every
        /// other name, matched or not, gets FTMS.
        /// </summary>
        private DeviceMapping[] deviceMappings = new DeviceMapping[]
        {
            new()
            {
                name = "MINOURA",
                type = BLE_DEVICE.LSD9200
            },
            new()
            {
                name = "KICKR SNAP",
                type = BLE_DEVICE.LSD9200
            },
            new()
            {
                name = "OMVR",
                type = BLE_DEVICE.LSD9200
            },
            new()
            {
                name = "BK6SC",
                type = BLE_DEVICE.BK6SC
            },
            new()
            {
                name = "Nordic_CSC",
                type = BLE_DEVICE.FTMS
            },
            new()
            {
                name = "AFB6119",
                type = BLE_DEVICE.AFB6119
            },
            new()
            {
                name = "AFB6319",
                type = BLE_DEVICE.AFB6319
            }
        };

        private List<BLEDevices> ListDevices = new List<BLEDevices>();

        /// <summary>
        /// Concurrent queues let these calls come from any thread while the coroutine drains them
        /// one item per tick.
        /// </summary>
        private ConcurrentQueue<BLEDevices> devicesAdd = new ConcurrentQueue<BLEDevices>();
        private ConcurrentQueue<string> devicesRemove = new ConcurrentQueue<string>();
        private ConcurrentQueue<BluetoothDevice> foundedDevices = new ConcurrentQueue<BluetoothDevice>();

        /// <summary>
        /// Static, so all manager instances share them. ScanDevice sets them, and they are cleared
        /// after scan results are delivered.
        /// </summary>
        private static ScanEndedFn callbackScanEnded;
        private static ScanFoundDeviceFn callbackFoundDevice;

        private bool _disposed;

        public BluetoothDevicesManager()
        {
        }

        /// <summary>
        /// The device is built and its connect is started here, but it joins ListDevices only when
        /// the coroutine dequeues it. Example: "AFB6319-1" matches the AFB6319 entry and creates an
        /// AFB6119 object, while "KICKR SNAP 2" matches LSD9200 and creates an FTMS.
        /// </summary>
        public void AddDevice(string name, bool autoConnect)
        {
            BLEDevices device = null;
            BLE_DEVICE type = BLE_DEVICE.NONE;

            foreach (var ndex in deviceMappings)
            {
                if (name.Contains(ndex.name))
                {
                    type = ndex.type;
                    break;
                }
            }

            if (type == BLE_DEVICE.AFB6119 || type == BLE_DEVICE.AFB6319)
            {
                device = new AFB6119();
                device.SetDeviceName(name);
                device.Connect();
            }
            else
            {
                device = new FTMS();
                device.SetDeviceName(name);
                device.Connect();
            }

            if (device == null)
            {
                return;
            }

            devicesAdd.Enqueue(device);
        }

        public void RemoveDevice(string name)
        {
            devicesRemove.Enqueue(name);
        }

        /// <summary>
        /// Ignored while any device is locked. Otherwise the scan starts on a later tick, and
        /// callback receives the results once all locks are released again.
        /// </summary>
        public void ScanDevice(ScanEndedFn callback, ScanFoundDeviceFn foundDeviceCallBack = null)
        {
            if (IsLock())
            {
                return;
            }

            app_event = APP_EVENT_SCAN;
            callbackScanEnded = callback;
            callbackFoundDevice = foundDeviceCallBack;
        }

        private bool IsLock()
        {
            foreach (BLEDevices device in ListDevices)
            {
                if (device.IsLock())
                {
                    return true;
                }
            }

            return false;
        }

        private bool SearchDevice(string name, List<BluetoothDevice> devices)
        {
            foreach (BluetoothDevice d in devices)
            {
                if (name.Contains(d.DeviceName))
                {
                    return true;
                }
            }

            return false;
        }
        
        /// <summary>
        /// Queued rather than called directly so that the caller's callback runs on the coroutine.
        /// </summary>
        private void OnFoundedDevice(BluetoothDevice bluetoothDevice)
        {
            if (foundedDevices == null)
            {
                foundedDevices = new ConcurrentQueue<BluetoothDevice>();
            }
            
            foundedDevices.Enqueue(bluetoothDevice);
        }

        /// <summary>
        /// Must be started as a coroutine and never finishes. Scans always run on the last device
        /// in ListDevices.
        /// </summary>
        public IEnumerator DeviceManagerHandle()
        {
            Dictionary<String, int> connStatus = new Dictionary<string, int>();
            BluetoothHelper.BLE = true;

            BLEDevices dex;

            // A nameless device that does the scanning until named devices are added; the status
            // loop skips it because its name is empty.
            BLEDevices trainer = new BLEDevices();
            ListDevices.Add(trainer);

            while (true)
            {
                yield return new WaitForSeconds(0.1f);


                if (foundedDevices.TryDequeue(out BluetoothDevice bluetoothDevice))
                {
                    callbackFoundDevice?.Invoke(bluetoothDevice);
                }

                // A name already in the list reuses the existing object, which gets its status
                // reset to DEVICE_DISCONNECT and Connect called again. A new name is stored with
                // status -1, which no device reports, so the next status check always raises
                // OnConnectionChanged for it.
                if (devicesAdd.TryDequeue(out dex))
                {
                    bool exist = false;

                    foreach (BLEDevices dv in ListDevices)
                    {
                        if (dv.GetDeviceName() == dex.GetDeviceName())
                        {
                            exist = true;
                            Debug.Log("Device " + dv.GetDeviceName() + " exist");
                            connStatus[dex.GetDeviceName()] = DEVICE_DISCONNECT;
                            dv.Connect();
                            break;
                        }
                    }

                    if (!exist)
                    {
                        ListDevices.Add(dex);
                        connStatus[dex.GetDeviceName()] = -1;
                    }
                }
                
                // Names are the keys of connStatus, so only named devices are compared; each
                // change is reported once and then remembered.
                foreach (BLEDevices device in ListDevices)
                {
                    if (device.GetDeviceName() != "" && connStatus[device.GetDeviceName()] != device.GetConnStatus())
                    {
                        Debug.Log($"OnConnectionChanged: {device.GetDeviceName()} - device connnect status: {device.GetConnStatus()}");
                        OnConnectionChanged?.Invoke(device);

                        connStatus[device.GetDeviceName()] = device.GetConnStatus();
                    }
                }

                // Everything below waits while any device is scanning or connecting.
                if (IsLock() == false)
                {
                    if (app_event == APP_EVENT_SCAN && ListDevices.Count > 0)
                    {
                        Debug.Log("APP_EVENT_SCAN: " + ListDevices.Count);
                        // The scan runs on the last device. Its OnFoundedDevice is null after each
                        // scan end, so the hook is attached again here.
                        ListDevices[ListDevices.Count - 1].Scan();
                        if(ListDevices[ListDevices.Count - 1].OnFoundedDevice == null)
                            ListDevices[ListDevices.Count - 1].OnFoundedDevice += OnFoundedDevice;
                        app_event = APP_EVENT_NONE;
                    }
                    else
                    {
                        if (callbackScanEnded != null)
                        {
                            // Results leave out names already in BLEManager's connected list. The
                            // callbacks are then cleared, so each ScanDevice call gets one result
                            // delivery.
                            var scanResult = BLEDevices.GetScanResult()
                                                       .Where(x => SingletonMonoBehaviour<BLEManager>
                                                                  .Instance.connectedDevices.Exists(y => y.deviceName == x.DeviceName) == false)
                                                       .ToList();
                            callbackScanEnded(scanResult);
                            callbackScanEnded = null;
                            callbackFoundDevice = null;
                        }

                        if (devicesRemove.TryDequeue(out var del_name)
                        )
                        {
                            // Finds the index of the first device with the queued name; an unknown
                            // name is dropped.
                            int i = 0;
                            bool found = false;
                            foreach (BLEDevices dv in ListDevices)
                            {
                                if (dv.GetDeviceName() == del_name)
                                {
                                    Debug.Log("devicesRemove: " + dv.GetDeviceName());
                                    found = true;
                                    break;
                                }

                                i++;
                            }

                            if (found)
                            {
                                Debug.Log("Remove device " + ListDevices[i].GetDeviceName());
                                ListDevices[i].Disconnect();
                                ListDevices.RemoveAt(i);
                            }
                        }

                        // Handles at most one device that wants to reconnect per tick. With no
                        // scan results it asks that device to rescan and stops if a scan started;
                        // if the rescan was throttled it moves on to the next device. With
                        // results, it connects to each result whose name is contained in the
                        // device's name.
                        foreach (BLEDevices device in ListDevices)
                        {
                            if (device.WantConnect())
                            {
                                Debug.Log("Reconnect");
                                var scanRes = BLEDevices.GetScanResult();
                                if (scanRes.Count == 0)
                                {
                                    if (device.Rescan())
                                    {
                                        break;
                                    }

                                    continue;
                                }

                                foreach (BluetoothDevice d in scanRes)
                                {
                                    if (device.GetDeviceName().Contains(d.DeviceName))
                                    {
                                        device.Connect();
                                        device.DeviceInfo = d;
                                    }
                                }

                                break;
                            }
                        }

                        // Each device that issued a read or command adds a 0.1 s pause, so a tick
                        // lasts longer as more devices have work.
                        foreach (BLEDevices device in ListDevices)
                        {
                            if (device.ExecRead())
                            {
                                yield return new WaitForSeconds(0.1f);
                            }
                        }

                        foreach (BLEDevices device in ListDevices)
                        {
                            if (device.ExecCommand())
                            {
                                yield return new WaitForSeconds(0.1f);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the data of connected FTMS and AFB6119 devices with commas inside brackets: two
        /// devices giving a and b yield "[a,b]", and none yields "[]".
        /// </summary>
        public string GetData()
        {
            string data = "";

            foreach (BLEDevices device in ListDevices)
            {
                if (device.GetConnStatus() != DEVICE_CONNECTED)
                {
                    continue;
                }

                if (device.GetDeviceType() == BLE_DEVICE.FTMS)
                {
                    FTMS trainer = (FTMS)device;
                    data += trainer.GetData();
                    data += ",";
                }
                else if (device.GetDeviceType() == BLE_DEVICE.AFB6119)
                {
                    AFB6119 lamp = (AFB6119)device;
                    data += lamp.GetData();
                    data += ",";
                }
            }

            if (data.Length > 0)
            {
                // Drops the comma added after the last item.
                data = data.Remove(data.Length - 1);
            }

            return "[" + data + "]";
        }

        /// <summary>
        /// Passes the same string to every connected AFB6119 device; devices of other types are
        /// skipped.
        /// </summary>
        public void SetData(string data)
        {
            foreach (BLEDevices device in ListDevices)
            {
                if (device.GetConnStatus() != DEVICE_CONNECTED)
                {
                    continue;
                }

                if (device.GetDeviceType() == BLE_DEVICE.AFB6119)
                {
                    AFB6119 lamp = (AFB6119)device;
                    lamp.SetData(data);
                }
            }
        }

        /// <summary>
        /// Checks devices in the list whatever their connection status.
        /// </summary>
        public bool HasAFB6119()
        {
            foreach (BLEDevices device in ListDevices)
            {
                if (device.GetDeviceType() == BLE_DEVICE.AFB6119)
                {
                    return true;
                }
            }

            return false;
        }
        
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposes every device in the list; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) { return;}
            if (disposing)
            {
                foreach (var device in ListDevices)
                {
                    device.Dispose();
                }
            }

            _disposed = true;
        }

        /// <summary>
        /// Closes only the first device's helper and logs a NullReferenceException if one occurs.
        /// </summary>
        ~BluetoothDevicesManager()
        {

            if (ListDevices.Count > 0)
            {
                
                try
                {
                    ListDevices[0].Close();
                }
                catch (NullReferenceException nex)
                {
                    Debug.Log("Thread or object never initialized\r\n" + nex);
                }
            }
        }
    }
}
