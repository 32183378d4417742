// Stands in for the Bluetooth LE radio and its native plugin (what ImplAndroid reaches through the
// Java JCLBleManager and MacOSBle through MacOsSwiftPlugin) on a machine that has neither. Thread-safe:
// the game polls it from its scan, connect and sync threads. The simulated peripherals come from a plain
// settings file (devices.json next to the program, or the file GAME_BLE_DEVICES names): an FTMS indoor
// bike or an AFB6119 each, with the speed, cadence, power and heart rate they send. Subscribed
// characteristics notify once a second, in the layouts of their specifications; writes are recorded.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json;

namespace BleAdapter
{
    public sealed class Peripheral
    {
        // "FTMS" or "AFB6119": chooses the GATT tree and the notification layouts.
        public string Kind = "FTMS";
        public string Id;
        public string Name;
        public ushort Appearance;
        public int Rssi = -60;
        public bool Connectable = true;
        public float Speed;     // km/h
        public float Cadence;   // rpm
        public float Power;     // W
        public float HeartRate; // bpm

        internal long connectedAt;

        internal string[][] Gatt => Kind == "AFB6119" ? Afb6119 : Ftms;

        // Advertised 16-bit service uuids, comma-separated.
        public string Services
        {
            get
            {
                var s = new List<string>();
                foreach (var service in Gatt) s.Add(service[0]);
                return string.Join(",", s);
            }
        }

        // Service first, then its characteristics.
        static readonly string[][] Ftms =
        {
            new[] { "1826", "2AD2", "2AD9" }, new[] { "1818", "2A63" }, new[] { "1816", "2A5B" },
            new[] { "180D", "2A37" }, new[] { "180A", "2A29" },
        };

        static readonly string[][] Afb6119 = { new[] { "FFF0", "FFF1", "FFF2" } };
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
        // A discovery step waits for the radio this long, as a real peripheral answers.
        private const int RoundTripMs = 40;
        private const double NotifySeconds = 1.0;
        // A radio hears a peripheral at its first advertising event after the scan starts, never at once.
        private const double AdvertisingSeconds = 0.1;
        private const double WheelMeters = 2.096;

        private static readonly object gate = new object();
        private static List<Peripheral> peripherals = new List<Peripheral>();
        // The advertisements of this scan session; like the air, every scanning thread hears each one once.
        private static readonly List<Peripheral> adverts = new List<Peripheral>();
        private static readonly Dictionary<int, int> heard = new Dictionary<int, int>();
        private static readonly Queue<string> services = new Queue<string>();
        private static readonly Queue<string> characteristics = new Queue<string>();
        private static readonly HashSet<string> connected = new HashSet<string>();
        private static readonly Dictionary<string, long> subscribed = new Dictionary<string, long>();
        private static readonly Queue<Packet> inbox = new Queue<Packet>();
        private static readonly List<Packet> writes = new List<Packet>();
        private static bool scanning;
        private static long scanStarted;
        private static bool loaded;
        private static string error = "Ok";

        public static bool IsBluetoothOn => true;

        // Full 128-bit lower-case form of a 16-bit uuid.
        public static string Uuid(string shortUuid) => "0000" + shortUuid.ToLowerInvariant() + "-0000-1000-8000-00805f9b34fb";

        // Replaces the simulated peripherals with those of the settings file (none when it is missing) and
        // forgets every connection, subscription and recorded write.
        public static void Load(string path)
        {
            lock (gate)
            {
                loaded = true;
                scanning = false;
                adverts.Clear();
                connected.Clear();
                subscribed.Clear();
                inbox.Clear();
                writes.Clear();
                error = "Ok";
                peripherals = path != null && File.Exists(path)
                    ? JsonConvert.DeserializeObject<List<Peripheral>>(File.ReadAllText(path)) ?? new List<Peripheral>()
                    : new List<Peripheral>();
                Monitor.PulseAll(gate);
            }
        }

        private static void EnsureLoaded()
        {
            if (loaded) return;
            Load(Environment.GetEnvironmentVariable("GAME_BLE_DEVICES") ?? Path.Combine(AppContext.BaseDirectory, "devices.json"));
        }

        public static bool Scanning
        {
            get { lock (gate) return scanning; }
        }

        public static string Error
        {
            get { lock (gate) return error; }
        }

        public static void StartScan()
        {
            lock (gate)
            {
                EnsureLoaded();
                scanning = true;
                scanStarted = Stopwatch.GetTimestamp();
                adverts.Clear();
                heard.Clear();
                adverts.AddRange(peripherals);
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
                var thread = Environment.CurrentManagedThreadId;
                heard.TryGetValue(thread, out var next);
                if ((next >= adverts.Count || !Advertised()) && scanning && block)
                {
                    Monitor.Wait(gate, 50);
                    heard.TryGetValue(thread, out next);
                }
                if (next >= adverts.Count || !Advertised()) return null;
                heard[thread] = next + 1;
                return adverts[next];
            }
        }

        private static bool Advertised() =>
            (double)(Stopwatch.GetTimestamp() - scanStarted) / Stopwatch.Frequency >= AdvertisingSeconds;

        // Connects and queues the device's services; an unknown device sets the error.
        public static void ScanServices(string deviceId)
        {
            lock (gate)
            {
                EnsureLoaded();
                services.Clear();
                var p = Find(deviceId);
                if (p == null)
                {
                    error = "Device not found: " + deviceId;
                    return;
                }
                error = "Ok";
                if (connected.Add(deviceId)) p.connectedAt = Stopwatch.GetTimestamp();
                foreach (var s in p.Gatt) services.Enqueue(Uuid(s[0]));
            }
        }

        public static string PollService(bool block)
        {
            if (block) Thread.Sleep(RoundTripMs);
            lock (gate) return services.Count > 0 ? services.Dequeue() : null;
        }

        public static void ScanCharacteristics(string deviceId, string serviceId)
        {
            lock (gate)
            {
                characteristics.Clear();
                var service = FindService(Find(deviceId), serviceId);
                if (service == null)
                {
                    error = "Service not found: " + serviceId;
                    return;
                }
                error = "Ok";
                for (var i = 1; i < service.Length; i++) characteristics.Enqueue(Uuid(service[i]));
            }
        }

        public static string PollCharacteristic(bool block)
        {
            if (block) Thread.Sleep(RoundTripMs);
            lock (gate) return characteristics.Count > 0 ? characteristics.Dequeue() : null;
        }

        public static bool Subscribe(string deviceId, string serviceId, string characteristicId)
        {
            lock (gate)
            {
                var service = FindService(Find(deviceId), serviceId);
                bool ok = service != null && connected.Contains(deviceId) &&
                          Array.IndexOf(service, Short(characteristicId), 1) > 0;
                error = ok ? "Ok" : "Characteristic not found: " + characteristicId;
                if (ok) subscribed[Key(deviceId, serviceId, characteristicId)] = 0;
                return ok;
            }
        }

        // The next notification of a subscribed characteristic of a connected device, or null.
        public static Packet PollData()
        {
            lock (gate)
            {
                var now = Stopwatch.GetTimestamp();
                foreach (var key in new List<string>(subscribed.Keys))
                {
                    if ((now - subscribed[key]) < NotifySeconds * Stopwatch.Frequency) continue;
                    var parts = key.Split('|');
                    var p = Find(parts[0]);
                    var value = Notification(p, Short(parts[2]), (double)(now - p.connectedAt) / Stopwatch.Frequency);
                    if (value == null) continue;
                    subscribed[key] = now;
                    inbox.Enqueue(new Packet { DeviceId = parts[0], Service = parts[1], Characteristic = parts[2], Value = value });
                }
                return inbox.Count > 0 ? inbox.Dequeue() : null;
            }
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
                foreach (var key in new List<string>(subscribed.Keys))
                    if (key.StartsWith(deviceId + "|", StringComparison.Ordinal)) subscribed.Remove(key);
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

        // The value a characteristic notifies after t seconds of connection (little-endian as the GATT
        // specifications write; the AFB6119's UART frame big-endian); null for one that only answers.
        private static byte[] Notification(Peripheral p, string characteristic, double t)
        {
            var b = new List<byte>();
            switch (characteristic)
            {
                case "2AD2": // Indoor Bike Data: speed (bit 0 clear), cadence, power, heart rate
                    U16(b, 0x0244);
                    U16(b, (int)Math.Round(p.Speed * 100));
                    U16(b, (int)Math.Round(p.Cadence * 2));
                    U16(b, (int)Math.Round(p.Power));
                    b.Add((byte)Math.Round(p.HeartRate));
                    break;
                case "2A63": // Cycling Power Measurement: power, crank revolution data
                    U16(b, 0x0020);
                    U16(b, (int)Math.Round(p.Power));
                    Revolutions(b, p.Cadence / 60, t, false);
                    break;
                case "2A5B": // CSC Measurement: wheel and crank revolution data
                    b.Add(0x03);
                    Revolutions(b, p.Speed / 3.6 / WheelMeters, t, true);
                    Revolutions(b, p.Cadence / 60, t, false);
                    break;
                case "2A37": // Heart Rate Measurement: 8-bit value
                    b.Add(0x00);
                    b.Add((byte)Math.Round(p.HeartRate));
                    break;
                case "FFF1": // UART sport data frame
                    b.AddRange(new byte[] { 0xf2, 0xd3, 0x10, 0x00, 0x00 });
                    U16BE(b, (int)(p.Speed * t / 3600 * 100));
                    U16BE(b, (int)(p.Power * t / 1000));
                    U16BE(b, (int)Math.Round(p.Power));
                    b.Add((byte)Math.Round(p.HeartRate));
                    U16BE(b, (int)Math.Round(p.Speed * 10));
                    b.Add(0x00);
                    b.Add(0x00);
                    U16BE(b, (int)Math.Round(p.Cadence));
                    b.Add(0x01);
                    var sum = 0;
                    foreach (var x in b) sum += x;
                    b.Add((byte)sum);
                    break;
                default:
                    return null;
            }
            return b.ToArray();
        }

        // Cumulative revolutions (32-bit for a wheel, 16-bit for a crank) and the time of the last one in
        // 1/1024 s, wrapping at 16 bits.
        private static void Revolutions(List<byte> b, double perSecond, double t, bool wheel)
        {
            var revolutions = perSecond > 0 ? (long)Math.Floor(perSecond * t) : 0;
            var eventTime = perSecond > 0 ? (long)Math.Round(revolutions / perSecond * 1024) : 0;
            if (wheel)
            {
                U16(b, (int)(revolutions & 0xffff));
                U16(b, (int)((revolutions >> 16) & 0xffff));
            }
            else U16(b, (int)(revolutions & 0xffff));
            U16(b, (int)(eventTime & 0xffff));
        }

        private static void U16(List<byte> b, int v)
        {
            b.Add((byte)(v & 0xff));
            b.Add((byte)((v >> 8) & 0xff));
        }

        private static void U16BE(List<byte> b, int v)
        {
            b.Add((byte)((v >> 8) & 0xff));
            b.Add((byte)(v & 0xff));
        }

        private static Peripheral Find(string deviceId)
        {
            return peripherals.Find(p => p.Id == deviceId);
        }

        private static string[] FindService(Peripheral p, string serviceId)
        {
            if (p == null) return null;
            foreach (var s in p.Gatt)
                if (Uuid(s[0]) == serviceId) return s;
            return null;
        }

        // "2ad2" of "00002ad2-0000-1000-8000-00805f9b34fb", upper-case as the GATT tree writes it.
        private static string Short(string uuid)
        {
            return uuid.Length >= 8 ? uuid.Substring(4, 4).ToUpperInvariant() : uuid.ToUpperInvariant();
        }

        private static string Key(string deviceId, string serviceId, string characteristicId)
        {
            return deviceId + "|" + serviceId + "|" + characteristicId;
        }
    }
}
