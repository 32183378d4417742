/*
 * Sends each Bluetooth LE call to one of three backends, chosen again on every call from
 * Application.platform: ImplAndroid on Android, MacOSBle on the macOS player or editor, and
 * BleAdapter's Adapter on every other platform, the Windows editor included. Android and macOS
 * results pass through unchanged. On the Adapter path this class converts Peripheral, Packet and
 * plain uuid strings into the shared DeviceUpdate, Service, Characteristic, BLEData and
 * ErrorMessage records. Scans and service or characteristic walks are started by one call and then
 * read by repeated polls that return a ScanStatus.
 */
using System;
using BleAdapter;
using UnityEngine;

namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// The platform facade BluetoothHelper calls: the Java manager on Android, the Swift plugin on
    /// macOS, and elsewhere the stand-in adapter (a machine without a supported radio plugin).
    /// Every BluetoothHelper calls Init, so only the first call initialises the backend.
    /// </summary>
    public static class Impl
    {
        /// <summary>
        /// Guards initialised, so that Init and Quit calls from several helpers at once cannot
        /// start the backend twice or clear the flag halfway through an Init.
        /// </summary>
        private static readonly object initLock = new object();
        private static bool initialised;

        private static bool IsAndroid => Application.platform == RuntimePlatform.Android;

        /// <summary>
        /// Both the player and the editor count as macOS, so play mode in the macOS editor also
        /// runs on the Swift plugin.
        /// </summary>
        private static bool IsMac => Application.platform == RuntimePlatform.OSXPlayer ||
                                     Application.platform == RuntimePlatform.OSXEditor;

        public static void Init()
        {
            lock (initLock)
            {
                // The flag is set only after the backend Init returns, so if that Init throws, the
                // flag stays false and the next call tries again.
                if (initialised) return;
                // The Adapter path has no init step, so on other platforms only the flag is set.
                if (IsAndroid) ImplAndroid.Init();
                else if (IsMac) MacOSBle.Init();
                initialised = true;
            }
        }

        public static bool IsBluetoothOn()
        {
            if (IsAndroid) return ImplAndroid.IsBluetoothOn();
            // MacOSBle is polled without the block argument here and in the other Poll methods, so
            // block only has an effect on Android and on the Adapter path.
            if (IsMac) return MacOSBle.IsBluetoothOn();
            return Adapter.IsBluetoothOn;
        }

        public static void StartDeviceScan()
        {
            if (IsAndroid) ImplAndroid.StartDeviceScan();
            else if (IsMac) MacOSBle.StartDeviceScan();
            else Adapter.StartScan();
        }

        /// <summary>
        /// With nothing new, device is a placeholder whose id is "unkowned", as on the other backends.
        /// </summary>
        public static ScanStatus PollDevice(out DeviceUpdate device, bool block)
        {
            if (IsAndroid) return ImplAndroid.PollDevice(out device, block);
            if (IsMac) return MacOSBle.PollDevice(out device);
            // A null result means no new peripheral is queued.
            Peripheral p = Adapter.PollDevice(block);
            if (p == null)
            {
                device = new DeviceUpdate { id = "unkowned" };
                // An empty poll while the scan still runs gives PROCESSING, so callers keep
                // polling. Once the Adapter has stopped scanning, it gives FINISHED.
                return Adapter.Scanning ? ScanStatus.PROCESSING : ScanStatus.FINISHED;
            }

            // A Peripheral carries every field each time, so all the is*Updated flags are set;
            // isPaired stays false.
            device = new DeviceUpdate
            {
                id = p.Id,
                name = p.Name,
                isNameUpdated = true,
                appearance = p.Appearance,
                rssi = p.Rssi,
                isRssiUpdated = true,
                isConnectable = p.Connectable,
                isConnectableUpdated = true,
                srvc = p.Services,
                isServiceUpdated = true,
            };
            return ScanStatus.AVAILABLE;
        }

        public static void StopDeviceScan()
        {
            if (IsAndroid) ImplAndroid.StopDeviceScan();
            else if (IsMac) MacOSBle.StopDeviceScan();
            else Adapter.StopScan();
        }

        public static void ScanServices(string deviceId, bool pair)
        {
            if (IsAndroid) ImplAndroid.ScanServices(deviceId, pair);
            else if (IsMac) MacOSBle.ScanServices(deviceId, pair);
            else Adapter.ScanServices(deviceId);
        }

        public static ScanStatus PollService(out Service service, bool block)
        {
            if (IsAndroid) return ImplAndroid.PollService(out service, block);
            if (IsMac) return MacOSBle.PollService(out service);
            string uuid = Adapter.PollService(block);
            service = new Service { uuid = uuid ?? "unkowned" };
            // On this path a null uuid always becomes FINISHED, even when block is false;
            // PROCESSING is never returned here.
            return uuid == null ? ScanStatus.FINISHED : ScanStatus.AVAILABLE;
        }

        public static void ScanCharacteristics(string deviceId, string serviceId)
        {
            if (IsAndroid) ImplAndroid.ScanCharacteristics(deviceId, serviceId);
            else if (IsMac) MacOSBle.ScanCharacteristics(deviceId, serviceId);
            else Adapter.ScanCharacteristics(deviceId, serviceId);
        }

        public static ScanStatus PollCharacteristic(out Characteristic characteristic, bool block)
        {
            if (IsAndroid) return ImplAndroid.PollCharacteristic(out characteristic, block);
            if (IsMac) return MacOSBle.PollCharacteristic(out characteristic);
            string uuid = Adapter.PollCharacteristic(block);
            characteristic = new Characteristic { uuid = uuid ?? "unkowned" };
            // Same mapping as PollService: a null uuid gives FINISHED and a placeholder uuid.
            return uuid == null ? ScanStatus.FINISHED : ScanStatus.AVAILABLE;
        }

        public static bool SubscribeCharacteristic(string deviceId, string serviceId, string characteristicId)
        {
            if (IsAndroid) return ImplAndroid.SubscribeCharacteristic(deviceId, serviceId, characteristicId);
            if (IsMac) return MacOSBle.SubscribeCharacteristic(deviceId, serviceId, characteristicId);
            return Adapter.Subscribe(deviceId, serviceId, characteristicId);
        }

        /// <summary>
        /// False when nothing was queued; data is then a placeholder whose deviceId is "unkowned".
        /// </summary>
        public static bool PollData(out BLEData data, bool block)
        {
            if (IsAndroid) return ImplAndroid.PollData(out data, block);
            if (IsMac) return MacOSBle.PollData(out data);
            // Adapter.PollData takes no block argument, so this path never waits.
            Packet p = Adapter.PollData();
            if (p == null)
            {
                data = new BLEData { deviceId = "unkowned" };
                return false;
            }

            data = new BLEData
            {
                buf = p.Value,
                size = (short)p.Value.Length,
                deviceId = p.DeviceId,
                serviceUuid = p.Service,
                characteristicUuid = p.Characteristic,
            };
            return true;
        }

        public static bool SendData(BLEData data, bool block)
        {
            if (IsAndroid) return ImplAndroid.SendData(data, block);
            if (IsMac) return MacOSBle.SendData(data, block);
            // Only the first size bytes of buf are sent; with a 20-byte buf and size 5, Value is 5
            // bytes. Array.Copy throws if size is larger than buf, and block is ignored on this
            // path.
            var value = new byte[data.size];
            Array.Copy(data.buf, value, data.size);
            return Adapter.Write(new Packet
            {
                DeviceId = data.deviceId,
                Service = data.serviceUuid,
                Characteristic = data.characteristicUuid,
                Value = value,
            });
        }

        public static bool IsConnected(string deviceId)
        {
            if (IsAndroid) return ImplAndroid.IsConnected(deviceId);
            if (IsMac) return MacOSBle.IsConnected(deviceId);
            return Adapter.IsConnected(deviceId);
        }

        public static void Disconnect(string deviceId)
        {
            if (IsAndroid) ImplAndroid.Disconnect(deviceId);
            else if (IsMac) MacOSBle.Disconnect(deviceId);
            else Adapter.Disconnect(deviceId);
        }

        /// <summary>
        /// Ends the backend; the next Init starts it again.
        /// </summary>
        public static void Quit()
        {
            // The flag is cleared before the backend quits, so the next Init starts the backend
            // again. The backend Quit itself runs outside the lock.
            lock (initLock) initialised = false;
            if (IsAndroid) ImplAndroid.Quit();
            else if (IsMac) MacOSBle.Quit();
            else Adapter.Quit();
        }

        public static void GetError(out ErrorMessage buf)
        {
            if (IsAndroid) ImplAndroid.GetError(out buf);
            else if (IsMac) MacOSBle.GetError(out buf);
            else buf = new ErrorMessage { msg = Adapter.Error };
        }
    }
}
