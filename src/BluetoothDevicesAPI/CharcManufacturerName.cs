/*
 * Stores the manufacturer name characteristic (2A29) as an ASCII-decoded string that starts empty
 * and is replaced on every update, and returns it on request.
 */
using UnityEngine;

namespace BluetoothDevicesAPI
{
    public class CharcManufacturerName
    {
        public string GetUUID()
        {
            return "2A29";
        }

		private string manufacturerName = "";

		public int UpdateData(byte[] data)
        {
			manufacturerName = System.Text.Encoding.ASCII.GetString(data);
			Debug.Log("Manufacturer:: " + manufacturerName);
			return 1;
        }

        public string GetManufacturerName()
        {
            return manufacturerName;
        }
    }
}
