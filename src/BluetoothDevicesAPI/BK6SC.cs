/*
 * Wraps a cycling speed and cadence sensor: notifications on characteristic 2A5B of service 1816
 * go to one CharcCSCMeasurement, and the two getters read its revolution values back.
 */
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class BK6SC : BLEDevices
	{
		public BK6SC()
		{
			charcCSCMeasurement = new CharcCSCMeasurement();
			AddServiceCharacteristic("1816", "2A5B", GATT_OP.NOTIFY, charcCSCMeasurement.UpdateData);
		}

		public override BLE_DEVICE GetDeviceType()
		{
			return BLE_DEVICE.BK6SC;
		}

		public float GetWheelRevolutions()
		{
			return charcCSCMeasurement.GetWheelRevolutions();
		}

		public float GetCrankRevolutions()
		{
			return charcCSCMeasurement.GetCrankRevolutions();
		}

		private CharcCSCMeasurement charcCSCMeasurement;
	}
}
