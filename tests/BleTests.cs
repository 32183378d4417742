using System;
using System.IO;
using System.Linq;
using BleAdapter;
using BluetoothDevicesAPI;
using Host;
using Xunit;

namespace Tests
{
    /// <summary>The device popup of HomeScene against the stand-in adapter's simulated FTMS bike and AFB6119
    /// (stubs/BleAdapter/devices.json), opened from home by a signed-in rider.</summary>
    [Collection("player")]
    public class BleTests
    {
        const string Bike = "FTMS Indoor Bike";
        const string BikeId = "f0:71:0e:00:00:01";
        const string Afb = "AFB6119";
        const string AfbId = "af:b6:11:90:00:02";

        static Player OpenDevicePopup(bool devices = true)
        {
            Adapter.Load(devices ? Path.Combine(AppContext.BaseDirectory, "devices.json") : null);
            var player = HomeTests.AtHome("rider1@example.com", "password1");
            player.Execute("click btnMenu");
            player.Execute("click btnSettingDevice");
            return player;
        }

        static string Button(Player player, string device) => player.Show().Split('\n')
            .FirstOrDefault(l => l.Contains("/" + device + "/btnClick/Text")) ?? "";

        static void Connect(Player player, string device)
        {
            Assert.True(player.WaitUntil(() => Button(player, device).Contains("\"接続\"")), player.Show());
            player.Execute("click " + device + "/btnClick");
            Assert.True(player.WaitUntil(() => Button(player, device).Contains("\"接続済\"")), player.Show());
        }

        static bool Connected(string device) => BLEManager.Instance.connectedDevices.Any(d => d.deviceName == device);

        [Fact]
        public void ScanListsEachSimulatedDevice()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup();
            Assert.True(player.WaitUntil(() => player.Show().Contains("content/" + Afb + "/text")), player.Show());
            var shown = player.Show();
            // The category of the advertised appearance (0x0480), then the name.
            Assert.Contains("content/" + Bike + "/text \"Cycling: " + Bike + "\"", shown);
            Assert.Contains("content/" + Bike + "/btnClick/Text \"接続\"", shown);
        }

        [Fact]
        public void WhenTheRadiosScanSessionEndsTheScanStartsAgainAndHearsADeviceSwitchedOnSince()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup(devices: false);
            Assert.True(player.WaitUntil(() => Adapter.Scanning), player.Show());
            // The trainers are switched on; the reload ends the radio's scan session, as a radio ends one itself.
            Adapter.Load(Path.Combine(AppContext.BaseDirectory, "devices.json"));
            Assert.True(player.WaitUntil(() => player.Show().Contains("content/" + Bike + "/text")), player.Show());
        }

        [Fact]
        public void WithNoDeviceTheEndOfTheScanShowsThePopup()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup(devices: false);
            // The scan runs two minutes or until the screen is left; leaving ends it too.
            player.Execute("click btnFinishScreen");
            Assert.True(player.WaitUntil(() => player.Show().Contains("デバイスは検出されませんでした。")), player.Show());
            Assert.Contains("title \"デバイス設定\"", player.Show());
        }

        [Fact]
        public void ConnectGoesThroughCheckingToConnected()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup();
            Assert.True(player.WaitUntil(() => Button(player, Bike).Contains("\"接続\"")), player.Show());
            player.Execute("click " + Bike + "/btnClick");
            Assert.True(player.WaitUntil(() => Button(player, Bike).Contains("\"接続中\"")), player.Show());
            Assert.True(player.WaitUntil(() => Button(player, Bike).Contains("\"接続済\"")), player.Show());
            Assert.True(Connected(Bike));
            Assert.True(Adapter.IsConnected(BikeId));

            // A new scan lists the connected bike once, as connected, and the other device again.
            // The ended scan's thread stops the radio on its way out; a human's click comes later than that.
            Assert.True(player.WaitUntil(() => player.Show().Contains("btnScan [button]") && !Adapter.Scanning), player.Show());
            player.Execute("click btnScan");
            // The bike advertises before the AFB6119: once that is listed, so would a second bike row be.
            Assert.True(player.WaitUntil(() => Button(player, Afb).Contains("\"接続\"")), player.Show());
            Assert.Single(player.Show().Split('\n'), l => l.Contains("/" + Bike + "/btnClick/Text"));
            Assert.Contains("\"接続済\"", Button(player, Bike));
        }

        [Fact]
        public void ReadingsComeFromTheBikesNotifications()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup();
            Connect(player, Bike);
            var ble = BLEManager.Instance;
            // LoopGetData starts after 10 s, then polls each second.
            Assert.True(player.WaitUntil(() => ble.GetHeartRate() > 0, 15f));
            Assert.Equal(140f, ble.GetHeartRate());
            Assert.Equal(25.5f, ble.GetCycleSpeed(), 3);
            // Crank revolution data wins over the instantaneous cadence: an average over event times.
            Assert.InRange(ble.GetCadence(), 89.5f, 90.5f);
            // Power holds the bike's watts.
            ble.ResetData();
            Assert.True(player.WaitUntil(() => ble.GetWatt().HasValue, 3f));
            Assert.Equal(200f, ble.GetWatt().Value);
        }

        [Fact]
        public void TrainerCommandsReachFff2AsUartFrames()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup();
            Connect(player, Afb);
            BLEManager.Instance.StartInBikeDoor();
            BLEManager.Instance.StopInBikeDoor();
            BLEManager.Instance.SetResistanceLevelInBikeDoor(7, 2);

            var tx = new CharcUartTXDraralin();
            tx.SetStart();
            tx.SetStop();
            tx.ClearSportMode();
            tx.SetSportData(7, 2);
            tx.GetSportData();
            var expected = Enumerable.Range(0, 5).Select(_ => { tx.GetPendingCommand(out uint _, out var frame); return frame; }).ToList();
            var request = expected[4];
            expected.RemoveAt(4);

            // Status polls add sport-data requests between the commands: they are left out.
            byte[][] Sent() => Adapter.Writes().Where(w => w.DeviceId == AfbId && w.Characteristic == Adapter.Uuid("FFF2"))
                .Select(w => w.Value).Where(v => !v.SequenceEqual(request)).ToArray();
            Assert.True(player.WaitUntil(() => Sent().Length >= 4));
            Assert.Equal(expected, Sent());
        }

        [Fact]
        public void DisconnectLeavesTheConnectedListAndTheOtherDevice()
        {
            using var server = ServerFixture.Start();
            var player = OpenDevicePopup();
            Connect(player, Bike);
            Connect(player, Afb);

            player.Execute("click " + Bike + "/btnClick");
            Assert.True(player.WaitUntil(() => Button(player, Bike).Contains("\"接続\"") && !Adapter.IsConnected(BikeId)), player.Show());
            Assert.False(Connected(Bike));
            Assert.True(Connected(Afb));
            Assert.True(Adapter.IsConnected(AfbId));
            Assert.Contains("/" + Afb + "/btnClick/Text \"接続済\"", player.Show());

            // Leaving the program closes every helper: OnDestroy does not throw and the last one quits the radio.
            UnityEngine.EngineHost.Reset();
            Assert.False(Adapter.IsConnected(AfbId));
        }
    }
}
