using System;

namespace ArduinoBluetoothAPI.Utils
{
}

namespace ArduinoBluetoothAPI
{
    /// <summary>
    /// A device seen by a scan. The categories come from the advertised appearance, then from the
    /// advertised services, then from the name and services together.
    /// </summary>
    public class BluetoothDevice
    {
        public string DeviceName { get; set; }
        public string DeviceID { get; set; } = "";
        public string DeviceAddress { get; set; }
        public ushort Appearance { get; set; }
        public int Rssi { get; set; }
        public string Category { get; set; }
        public string GenericCategory { get; set; }
        // Unknown until the advertisement says so.
        public bool? Connectable { get; set; }

        public BluetoothDevice()
        {
        }

        public BluetoothDevice(string name, string id, ushort appearance, int rssi, string services)
        {
            DeviceName = name;
            DeviceID = id;
            // BLE has no MAC address to show, so the id is the address.
            DeviceAddress = id;
            Appearance = appearance;
            Rssi = rssi;
            services = services ?? "";
            Category = BluetoothLEAppearance.getCategory(appearance);
            if (Category == "Unknown")
            {
                Category = BluetoothLEAppearance.getCategoryByService(services);
            }
            if (Category == "Unknown" && name != null)
            {
                Category = BluetoothLEAppearance.getCategoryByName(name, services);
            }
            GenericCategory = BluetoothLEAppearance.getGenericCategory(appearance);
        }
    }
}
