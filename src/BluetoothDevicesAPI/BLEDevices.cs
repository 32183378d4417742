/*
 * Wraps one BluetoothHelper connection to a BLE peripheral and tracks its scan, connect and data
 * state for a manager that polls it. The constructor attaches handlers to the helper's events and
 * registers the Device Information manufacturer-name characteristic; subclasses register more
 * through AddServiceCharacteristic. Connect and Scan set a busy lock, and the helper's callbacks
 * (OnConnected, OnConnectionFailed, OnScanEnded) release it. The poller checks IsLock,
 * WantConnect, Rescan, ExecRead and ExecCommand on each tick. Scan results go into one static list
 * shared by every instance. Dispose cancels a token that makes every later callback return at
 * once, then detaches and disposes the helper.
 */
using System.Collections.Generic;
using System;
using System.Threading;

using ArduinoBluetoothAPI;
using UnityEngine;

namespace BluetoothDevicesAPI
{
    public class BLEDevices: IDisposable
    {
        /// <summary>
        /// Returns true when the characteristic has a pending command. ExecCommand then writes data
        /// only if command equals FLAG_WRITE; any other command is consumed without a write.
        /// </summary>
        public delegate bool GetPendingCommandFn(out uint command, out byte[] data);

        /// <summary>
        /// Receives the raw bytes of each value change of a matching characteristic;
        /// OnCharacteristicChanged ignores the int it returns.
        /// </summary>
        public delegate int UpdateDataFn(byte[] data);

        /// <summary>
        /// One registered characteristic. UUIDs are matched by case-sensitive substring against
        /// upper-cased GATT IDs, so they must be given in upper case; a lower-case short UUID such
        /// as "2a29" would never match.
        /// </summary>
        private class UUIDInfo
        {
            public string servcUUID;

            public string charcUUID;

            /// <summary>
            /// Permission bits as passed in: bit 1 marks a characteristic to read, and bit 4 or bit
            /// 8 makes OnConnected subscribe to it.
            /// </summary>
            public uint permis;

            /// <summary>
            /// Pending-read marker. It is set to FLAG_READ at registration when permis allows
            /// reading, and the first value received clears it, so ExecRead asks for each readable
            /// characteristic only until it has answered.
            /// </summary>
            public uint flag;

            public BluetoothHelperCharacteristic charcHelper;

            public UpdateDataFn callbackUpdateData;

            public GetPendingCommandFn callbackGetCommand;
        }
        
        private const uint FLAG_READ = 1;
        private const uint FLAG_WRITE = 2;
        /// <summary>
        /// Milliseconds (20 s) used both to throttle reconnect offers in WantConnect and to space
        /// scans in Rescan.
        /// </summary>
        private const int reconnect_interval = 20000;

        private List<UUIDInfo> ListUUIDInfo = new List<UUIDInfo>();
        private CharcManufacturerName manufacturerNameCharc = new CharcManufacturerName();

        /// <summary>
        /// Wall-clock milliseconds of the last connect attempt or throttle restart; zero means
        /// there is no throttle yet.
        /// </summary>
        private long last_event;
        private long last_rescan;

        /// <summary>
        /// Set by OnScanEnded and consumed by WantConnect, which then allows a connect at once and
        /// restarts the throttle.
        /// </summary>
        private bool scan_done;
        /// <summary>
        /// Busy flag that the manager reads through IsLock. Connect and Scan set it; it is cleared
        /// when the helper reports a connect, a connect failure or a scan end, or when a scan fails
        /// to start.
        /// </summary>
        private bool mlock;

        private bool enable_reconnect;
        private bool enable_found_stop;

        /// <summary>
        /// 0 means idle, 1 connecting, and 2 connected after OnConnected. Only Connect, OnConnected
        /// and OnConnectionFailed change it, and ExecRead and ExecCommand run only at 2.
        /// </summary>
        private int conn_status;
        /// <summary>
        /// Link state from OnConnectionChanged: 2 when the helper reports connected, else 0.
        /// GetConnStatus reports it whenever conn_status is not 1.
        /// </summary>
        private int real_conn_status;

        private BluetoothHelper bleHelper;
        protected bool enable_pair;
        
        /// <summary>
        /// Static, so every instance scans into and reads from the same list. Found devices are
        /// appended, OnScanEnded replaces the list with the helper's full list, and a connect or
        /// connect failure on any instance empties it.
        /// </summary>
        private static List<BluetoothDevice> listDevices = new List<BluetoothDevice>();

        /// <summary>
        /// Called for each device found during a scan. OnScanEnded sets it to null, so a listener
        /// has to attach again for every scan.
        /// </summary>
        public Action<BluetoothDevice> OnFoundedDevice;
        
        /// <summary>
        /// Cancelled by Dispose; every helper callback checks this token first and does nothing
        /// once it is cancelled.
        /// </summary>
        private CancellationTokenSource _cts;
        private CancellationToken _ct;
        
        private bool _disposed;

        /// <summary>
        /// The manufacturer-name entry is added here, before any subclass constructor body runs, so
        /// it is always the first entry in ListUUIDInfo and the first ExecRead of any instance
        /// reads it.
        /// </summary>
        public BLEDevices()
        {
            UnRegisterCallbacks();
            
            if (bleHelper != null)
            {
                bleHelper.Dispose();
            }
                
            bleHelper = BluetoothHelper.GetNewInstance();
            bleHelper.OnConnected += OnConnected;
            bleHelper.OnConnectionFailed += OnConnectionFailed;
            bleHelper.OnConnectionChanged += OnConnectionChanged;
            bleHelper.OnScanEnded += OnScanEnded;
            bleHelper.OnScanFoundedDevice += OnScanFoundedDevice;
            bleHelper.OnFoundDevice += OnFoundDevice;

            bleHelper.OnCharacteristicChanged += OnCharacteristicChanged;
            bleHelper.OnCharacteristicNotFound += OnCharacteristicNotFound;
            bleHelper.OnServiceNotFound += OnServiceNotFound;
            
            //Device Information 180A - 2A29
            AddServiceCharacteristic("180A", "2A29",
                FLAG_READ, manufacturerNameCharc.UpdateData);
            
            Debug.Log("BLEDevices init");
            _cts = new CancellationTokenSource();
            _ct = _cts.Token;
        }
        
        private void UnRegisterCallbacks()
        {
            if (bleHelper != null)
            {
                bleHelper.OnConnected -= OnConnected;
                bleHelper.OnConnectionFailed -= OnConnectionFailed;
                bleHelper.OnConnectionChanged -= OnConnectionChanged;
                bleHelper.OnScanEnded -= OnScanEnded;
                bleHelper.OnScanFoundedDevice -= OnScanFoundedDevice;
                bleHelper.OnFoundDevice -= OnFoundDevice;

                bleHelper.OnCharacteristicChanged -= OnCharacteristicChanged;
                bleHelper.OnCharacteristicNotFound -= OnCharacteristicNotFound;
                bleHelper.OnServiceNotFound -= OnServiceNotFound;
            }
        }

        public virtual BLE_DEVICE GetDeviceType()
        {
            return BLE_DEVICE.NONE;
        }
        
        private string fullName = "";
        
        /// <summary>
        /// Stores the name that WantConnect, the manager's lookups and the scan stop in
        /// OnFoundDevice use, and passes it to the helper as the connect target.
        /// </summary>
        public void SetDeviceName(string name)
        {
            fullName = name;
            bleHelper.setDeviceName(name);
        }

        public string GetDeviceName()
        {
            return fullName;
        }

        public string Category
        {
            // Category returns the helper's getCategory value; GenericCategory returns getGenericCategory.
            get { return bleHelper.getCategory(); }
        }

        public string GenericCategory
        {
            get { return bleHelper.getGenericCategory(); }
        }

        public BluetoothDevice DeviceInfo { get; set; }

        /// <summary>
        /// Does nothing and returns false unless conn_status is 0. On success it marks the device
        /// connecting and takes the lock, which OnConnected or OnConnectionFailed releases. If the
        /// helper throws, the exception is logged, false is returned, and neither the state nor the
        /// lock changes.
        /// </summary>
        public bool Connect()
        {
            if (conn_status != 0)
            {
                return false;
            }

            bleHelper.setPairFlag(enable_pair);

            Debug.Log("Connect to " + bleHelper.getDeviceName() + " - category: " + bleHelper.getCategory() +
                      " - genericcategory: " + bleHelper.getGenericCategory());
            // Restarts the WantConnect throttle, so no automatic reconnect is offered for
            // reconnect_interval after this attempt.
            last_event = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            try
            {
                if (Application.platform == RuntimePlatform.Android)
                {
                    bleHelper.ConnectOnAndroid();
                }
                else
                {
                    bleHelper.Connect();
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                return false;
            }

            conn_status = 1;
            mlock = true;

            return true;
        }


        public void Disconnect()
        {
            bleHelper.Disconnect();
        }

        /// <summary>
        /// Locks until OnScanEnded. If the platform refuses to start the scan, the lock is released
        /// at once so the manager does not stall. If the scan call throws, the lock is released too.
        /// </summary>
        public void Scan()
        {
            mlock = true;

            // Listing paired devices is only logged; a failure here does not stop the scan below.
            try
            {
                foreach (var device in bleHelper.getPairedDevicesList())
                {
                    Debug.Log(device.DeviceName + " " + device.DeviceAddress);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
            }

            try
            {
                Debug.Log("Start scan");
                bool res;
                if (Application.platform == RuntimePlatform.Android)
                {
                    res = bleHelper.ScanNearbyDevicesOnAndroid();
                }
                else
                {
                    res = bleHelper.ScanNearbyDevices();
                }

                if (res == false)
                {
                    mlock = false;
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex);
                mlock = false;
            }
        }

        /// <summary>
        /// Starts at most one scan per reconnect_interval. Example: with last_rescan at T, a call
        /// at T+5000 ms returns false and moves last_event to now, which holds WantConnect off for
        /// another 20 s; a call at T+20000 scans and returns true.
        /// </summary>
        public bool Rescan()
        {
            long cur = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            if (last_rescan != 0L && (last_rescan + reconnect_interval) > cur)
            {
                last_event = cur;
                return false;
            }

            last_rescan = cur;
            // Makes OnFoundDevice stop the scan as soon as the device named fullName appears,
            // instead of waiting for the scan to end.
            enable_found_stop = true;
            Scan();
            return true;
        }

        /// <summary>
        /// Returns a copy so that callers can iterate over it while callbacks keep changing the
        /// shared list.
        /// </summary>
        public static List<BluetoothDevice> GetScanResult()
        {
            List<BluetoothDevice> listCopy = new List<BluetoothDevice>(listDevices);

            Debug.Log("----GetScanResult");
            foreach (var d in listCopy)
            {
                Debug.Log(d.DeviceID + " - category: " + d.Category);
            }

            Debug.Log("----End GetScanResult");

            return listCopy;
        }

        public void SetAutoConnect(bool autoConnect)
        {
            enable_reconnect = autoConnect;
        }

        public bool IsLock()
        {
            return mlock;
        }

        /// <summary>
        /// Decides whether the manager should try to reconnect now, which happens only with a name
        /// set, conn_status 0 and autoconnect enabled. A finished scan allows it at once and
        /// restarts the timer; otherwise it waits reconnect_interval after last_event. Example:
        /// with last_event at T, a call at T+10000 ms returns false and one at T+20000 returns
        /// enable_reconnect.
        /// </summary>
        public bool WantConnect()
        {
            if (fullName == "")
            {
                return false;
            }

            if (conn_status != 0)
            {
                return false;
            }

            long cur = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;
            if (scan_done)
            {
                last_event = cur;
                scan_done = false;
            }
            else if (last_event != 0L && (last_event + reconnect_interval) > cur)
            {
                return false;
            }

            return enable_reconnect;
        }

        /// <summary>
        /// Reports 1 while connecting and otherwise the link state from OnConnectionChanged, so the
        /// values are 0, 1 or 2.
        /// </summary>
        public int GetConnStatus()
        {
            if (conn_status == 1)
            {
                return conn_status;
            }
            else
            {
                return real_conn_status;
            }
        }

        /// <summary>
        /// Entries are checked in registration order by ExecRead, ExecCommand and the callbacks.
        /// Duplicates are not rejected, so two entries for the same characteristic both receive
        /// every value.
        /// </summary>
        protected void AddServiceCharacteristic(string servcUUID, string charcUUID, uint permis, UpdateDataFn dataFn)
        {
            UUIDInfo info = new UUIDInfo();
            info.charcUUID = charcUUID;
            info.servcUUID = servcUUID;
            info.permis = permis;
            info.callbackUpdateData = dataFn;
            info.callbackGetCommand = null;
            
            info.charcHelper = new BluetoothHelperCharacteristic(charcUUID, servcUUID);

            if ((permis & FLAG_READ) == FLAG_READ)
            {
                info.flag = FLAG_READ;
            }
            
            ListUUIDInfo.Add(info);
        }

        protected void AddServiceCharacteristic(string servcUUID, string charcUUID, uint permis,
            UpdateDataFn dataFn, GetPendingCommandFn commandFn)
        {
            AddServiceCharacteristic(servcUUID, charcUUID, permis, dataFn);
            // Relies on the overload above appending to the list, so the last entry is the one
            // just added.
            var count = ListUUIDInfo.Count-1;
            ListUUIDInfo[count].callbackGetCommand = commandFn;
        }

        /// <summary>
        /// Sends one read per call, for the first entry still marked FLAG_READ, and returns true.
        /// Once that characteristic answers, its mark clears and the next call moves on to the
        /// following entry. Returns false when not connected or when nothing is left to read.
        /// </summary>
        public bool ExecRead()
        {
            if (conn_status != 2)
            {
                return false;
            }
            
            for (int i = 0; i < ListUUIDInfo.Count; i++)
            {
                if ((ListUUIDInfo[i].flag & FLAG_READ) == FLAG_READ)
                {
                    bleHelper.ReadCharacteristic(ListUUIDInfo[i].charcHelper);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Polls the command callbacks in order and handles only the first one that reports a
        /// pending command, returning true even when that command is not a write.
        /// </summary>
        public bool ExecCommand()
        {
            if (conn_status != 2)
            {
                return false;
            }
            
            for (int i = 0; i < ListUUIDInfo.Count; i++)
            {
                UInt32 command;
                byte[] data;
                if (ListUUIDInfo[i].callbackGetCommand != null && ListUUIDInfo[i].callbackGetCommand(out command, out data))
                {
                    if (command == FLAG_WRITE)
                    {
                        bleHelper.WriteCharacteristic(ListUUIDInfo[i].charcHelper, data);
                    }

                    return true;
                }
            }

            return false;
        }

        public string GetManufacturerName()
        {
            return manufacturerNameCharc.GetManufacturerName();
        }

        //callback
        private void OnFoundDevice(BluetoothHelper helper, BluetoothDevice device)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            if (enable_found_stop && device.DeviceName == fullName)
            {
                bleHelper.StopScan();
            }

            DeviceInfo = device;
        }

        /// <summary>
        /// Copies the helper's final list into the shared list, releases the lock and sets
        /// scan_done for WantConnect.
        /// </summary>
        private void OnScanEnded(BluetoothHelper helper, LinkedList<BluetoothDevice> devices)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            Debug.Log("Scan done!");
            listDevices.Clear();
            foreach (var device in devices)
            {
                listDevices.Add(device);
            }

            mlock = false;
            scan_done = true;

            enable_found_stop = false;


            OnFoundedDevice = null;
        }
        
        private void OnScanFoundedDevice(BluetoothHelper helper, BluetoothDevice device)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            Debug.LogError($"OnScanFoundedDevice: {device.DeviceName}");
            listDevices.Add(device);
            OnFoundedDevice?.Invoke(device);
        }

        /// <summary>
        /// Walks every GATT service and characteristic and subscribes to those that match a
        /// registered entry with bit 4 or 8 in permis. It uses the same upper-case substring match
        /// as OnCharacteristicChanged. Only after that is the device marked connected and the lock
        /// released.
        /// </summary>
        protected virtual void OnConnected(BluetoothHelper helper)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            Debug.Log("Connected to " + helper.getDeviceName());

            foreach (BluetoothHelperService service in helper.getGattServices())
            {
                foreach (BluetoothHelperCharacteristic charact in service.getCharacteristics())
                {
                    Debug.Log("Service : [" + service.getName() + "], characteristic : [" + charact.getName() + "]");
                    
                    var serviceId = charact.getService().ToUpper();
                    var charactId = charact.getName().ToUpper();

                    for (int i = 0; i < ListUUIDInfo.Count; i++)
                    {
                        if (charactId.Contains(ListUUIDInfo[i].charcUUID) && serviceId.Contains(ListUUIDInfo[i].servcUUID))
                        {
                            if ((ListUUIDInfo[i].permis & 4) == 4 || (ListUUIDInfo[i].permis & 8) == 8)
                            {
                                bleHelper.Subscribe(charact.getService(), charact.getName());
                            }
                        }
                    }
                }
            }
            
            conn_status = 2;
            mlock = false;
            listDevices.Clear();
        }
        
        /// <summary>
        /// Returns the device to idle so WantConnect can offer a retry once the throttle allows,
        /// and releases the lock.
        /// </summary>
        protected virtual void OnConnectionFailed(BluetoothHelper helper)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            conn_status = 0;
            mlock = false;

            Debug.Log("Connection failed [" + bleHelper.getDeviceName() + "]");

            listDevices.Clear();
            
            // Subscription here goes through each stored characteristic helper, not through the
            // discovered GATT list that OnConnected uses.
            foreach (var info in ListUUIDInfo)
            {
                if ((info.permis & 4) == 4 || (info.permis & 8) == 8)
                {
                    bleHelper.Subscribe(info.charcHelper);
                }
            }
        }
        
        /// <summary>
        /// Updates only real_conn_status; conn_status is left unchanged.
        /// </summary>
        protected virtual void OnConnectionChanged(BluetoothHelper helper)
        {
            
            if (_ct.IsCancellationRequested) { return; }
            
            Debug.Log($"{GetDeviceName()} - connected: {bleHelper.IsConnected()}");

            if (bleHelper.IsConnected())
            {
                real_conn_status = 2;
            }
            else
            {
                real_conn_status = 0;
            }
        }
        
        /// <summary>
        /// Every registered entry whose UUIDs match receives the data, and its pending-read mark is
        /// cleared so ExecRead stops asking for it.
        /// </summary>
        protected virtual void OnCharacteristicChanged(BluetoothHelper helper, byte[] data, BluetoothHelperCharacteristic characteristic)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            var serviceId = characteristic.getService().ToUpper();
            var charactId = characteristic.getName().ToUpper();
            for (int i = 0; i < ListUUIDInfo.Count; i++)
            {
                if (charactId.Contains(ListUUIDInfo[i].charcUUID) && serviceId.Contains(ListUUIDInfo[i].servcUUID))
                {
                    if ((ListUUIDInfo[i].flag & FLAG_READ) == FLAG_READ)
                    {
                        // ~FLAG_READ is 0xFFFFFFFE, so this clears only bit 0 and keeps any other
                        // flag bits.
                        ListUUIDInfo[i].flag &= (~FLAG_READ & 0xffffffff);
                    }
                    if (ListUUIDInfo[i].callbackUpdateData != null)
                    {
                        ListUUIDInfo[i].callbackUpdateData(data);
                    }
                }
            }
        }
        
        protected virtual void OnServiceNotFound(BluetoothHelper helper, string service)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            Debug.Log("Service [" + service + "] not found");
        }
        
        protected virtual void OnCharacteristicNotFound(BluetoothHelper helper, string service, string characteristic)
        {
            if (_ct.IsCancellationRequested) { return; }
            
            Debug.Log("Characteristic [" + characteristic + "] of service [" + service + "] not found");
        }
        //end callback

        public void Close()
        {
            bleHelper.Close();
        }

        /// <summary>
        /// Only logs; the helper is released through Dispose, not here.
        /// </summary>
        ~BLEDevices() 
        {
            Debug.Log("Destroy device [" + fullName + "]");
        }
        
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Cancels the token before detaching handlers so that callbacks already under way return
        /// early; a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) { return;}
            if (disposing)
            {
                _cts.Cancel();
                _cts.Dispose();
                UnRegisterCallbacks();
                
                if (bleHelper != null)
                {
                    bleHelper.Dispose();
                }
            }

            _disposed = true;
        }
    }
}
