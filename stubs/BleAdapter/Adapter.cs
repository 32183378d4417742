// Stands in for the Bluetooth LE radio and its native plugin (what ImplAndroid reaches through the
// Java JCLBleManager and MacOSBle through MacOsSwiftPlugin) on a machine that has neither. Thread-safe:
// the game polls it from its scan, connect and sync threads. Peripherals are added with Add; none are
// configured yet, so a scan finds nothing. Writes are recorded; only subscribed characteristics notify.
using System.Collections.Generic;
using System.Threading;

namespace BleAdapter
{
    public sealed class Peripheral
    {
        public string Id;
        public string Name;
        public ushort Appearance;
        public int Rssi = -60;
        public bool Connectable = true;
        // Comma-separated 16-bit service uuids, as advertised.
        public string Services = "";
        // Service uuid -> its characteristic uuids.
        public Dictionary<string, List<string>> Gatt = new Dictionary<string, List<string>>();
    }

    public sealed class Packet
    {
        public string DeviceId;
        public string Service;
        public string Characteristic;
        public byte[] Value;
    }

    public static class Adapter
    {
        private static readonly object gate = new object();
        private static readonly List<Peripheral> peripherals = new List<Peripheral>();
        private static readonly Queue<Peripheral> adverts = new Queue<Peripheral>();
        private static readonly Queue<string> services = new Queue<string>();
        private static readonly Queue<string> characteristics = new Queue<string>();
        private static readonly HashSet<string> connected = new HashSet<string>();
        private static readonly HashSet<string> subscribed = new HashSet<string>();
        private static readonly Queue<Packet> inbox = new Queue<Packet>();
        private static readonly List<Packet> writes = new List<Packet>();
        private static bool scanning;
        private static string error = "Ok";

        public static bool IsBluetoothOn => true;

        public static bool Scanning
        {
            get { lock (gate) return scanning; }
        }

        public static string Error
        {
            get { lock (gate) return error; }
        }

        public static void Add(Peripheral peripheral)
        {
            lock (gate)
            {
                peripherals.Add(peripheral);
                if (scanning) adverts.Enqueue(peripheral);
                Monitor.PulseAll(gate);
            }
        }

        public static void StartScan()
        {
            lock (gate)
            {
                scanning = true;
                adverts.Clear();
                foreach (var p in peripherals) adverts.Enqueue(p);
                Monitor.PulseAll(gate);
            }
        }

        public static void StopScan()
        {
            lock (gate)
            {
                scanning = false;
                adverts.Clear();
                Monitor.PulseAll(gate);
            }
        }

        // The next advertisement, or null; a blocking poll waits up to 50 ms while the scan runs.
        public static Peripheral PollDevice(bool block)
        {
            lock (gate)
            {
                if (adverts.Count == 0 && scanning && block) Monitor.Wait(gate, 50);
                return adverts.Count > 0 ? adverts.Dequeue() : null;
            }
        }

        // Connects and queues the device's services; an unknown device sets the error.
        public static void ScanServices(string deviceId)
        {
            lock (gate)
            {
                services.Clear();
                var p = Find(deviceId);
                if (p == null)
                {
                    error = "Device not found: " + deviceId;
                    return;
                }
                error = "Ok";
                connected.Add(deviceId);
                foreach (var s in p.Gatt.Keys) services.Enqueue(s);
            }
        }

        public static string PollService()
        {
            lock (gate) return services.Count > 0 ? services.Dequeue() : null;
        }

        public static void ScanCharacteristics(string deviceId, string serviceId)
        {
            lock (gate)
            {
                characteristics.Clear();
                var p = Find(deviceId);
                if (p == null || !p.Gatt.TryGetValue(serviceId, out var list))
                {
                    error = "Service not found: " + serviceId;
                    return;
                }
                error = "Ok";
                foreach (var c in list) characteristics.Enqueue(c);
            }
        }

        public static string PollCharacteristic()
        {
            lock (gate) return characteristics.Count > 0 ? characteristics.Dequeue() : null;
        }

        public static bool Subscribe(string deviceId, string serviceId, string characteristicId)
        {
            lock (gate)
            {
                var p = Find(deviceId);
                bool ok = p != null && connected.Contains(deviceId) && p.Gatt.TryGetValue(serviceId, out var list) &&
                          list.Contains(characteristicId);
                error = ok ? "Ok" : "Characteristic not found: " + characteristicId;
                if (ok) subscribed.Add(Key(deviceId, serviceId, characteristicId));
                return ok;
            }
        }

        // A simulated peripheral notifies; only subscribed characteristics of connected devices arrive.
        public static void Notify(string deviceId, string serviceId, string characteristicId, byte[] value)
        {
            lock (gate)
            {
                if (connected.Contains(deviceId) && subscribed.Contains(Key(deviceId, serviceId, characteristicId)))
                {
                    inbox.Enqueue(new Packet { DeviceId = deviceId, Service = serviceId, Characteristic = characteristicId, Value = value });
                }
            }
        }

        public static Packet PollData()
        {
            lock (gate) return inbox.Count > 0 ? inbox.Dequeue() : null;
        }

        public static bool Write(Packet packet)
        {
            lock (gate)
            {
                bool ok = connected.Contains(packet.DeviceId);
                error = ok ? "Ok" : "Not connected: " + packet.DeviceId;
                if (ok) writes.Add(packet);
                return ok;
            }
        }

        public static List<Packet> Writes()
        {
            lock (gate) return new List<Packet>(writes);
        }

        public static bool IsConnected(string deviceId)
        {
            lock (gate) return connected.Contains(deviceId);
        }

        public static void Disconnect(string deviceId)
        {
            lock (gate)
            {
                connected.Remove(deviceId);
                subscribed.RemoveWhere(k => k.StartsWith(deviceId + "|"));
            }
        }

        public static void Quit()
        {
            lock (gate)
            {
                scanning = false;
                adverts.Clear();
                connected.Clear();
                subscribed.Clear();
                inbox.Clear();
                Monitor.PulseAll(gate);
            }
        }

        private static Peripheral Find(string deviceId)
        {
            return peripherals.Find(p => p.Id == deviceId);
        }

        private static string Key(string deviceId, string serviceId, string characteristicId)
        {
            return deviceId + "|" + serviceId + "|" + characteristicId;
        }
    }
}
