/*
 * Combines a fitness machine with cycling, power and heart rate characteristics into one device.
 * The constructor routes notifications from five characteristics across services 1826, 1816, 1818
 * and 180D to their parsers, and registers the control point together with its command queue.
 * GetData joins the parsers' items after the name and category items into one brace-wrapped
 * string.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class FTMS : BLEDevices
	{
		public FTMS()
		{
			enable_pair = false;

			indoorBikeData = new CharcIndoorBike();
			AddServiceCharacteristic("1826", "2AD2", GATT_OP.NOTIFY, indoorBikeData.UpdateData);

            charcCSCMeasurement = new CharcCSCMeasurement();
            AddServiceCharacteristic("1816", "2A5B", GATT_OP.NOTIFY, charcCSCMeasurement.UpdateData);

            cyclingPowerMeasurement = new CharcCyclingPowerMeasurement();
            AddServiceCharacteristic("1818", "2A63", GATT_OP.NOTIFY, cyclingPowerMeasurement.UpdateData);

			fitnessMachineControlPoint = new CharcFitnessMachineControlPoint();
			AddServiceCharacteristic("1826", "2AD9", 8u, fitnessMachineControlPoint.UpdateData, fitnessMachineControlPoint.GetPendingCommand);

			heartRateMeasurement = new CharcHeartRateMeasurement();
            AddServiceCharacteristic("180D", "2A37", 8u, heartRateMeasurement.UpdateData);
        }

        public override BLE_DEVICE GetDeviceType()
        {
            return BLE_DEVICE.FTMS;
        }

        public string GetData()
        {
            string data = "";
            string deviceInfo = "";

            deviceInfo += ParseHelper.BuildItem("Name", DeviceInfo.DeviceName);
            deviceInfo += ParseHelper.BuildItem("Category", DeviceInfo.Category);
            deviceInfo += ParseHelper.BuildItem("GenericCategory", DeviceInfo.GenericCategory);

            // Items come in this fixed order, and a parser with nothing present adds nothing.
            data += indoorBikeData.GetData();
            data += charcCSCMeasurement.GetData();
            data += cyclingPowerMeasurement.GetData();
            data += heartRateMeasurement.GetData();

            // Exactly one trailing separator is dropped: from the last measurement item, or from
            // the category item when no measurement is present.
            if(data.Length > 0)
                data = data.Remove(data.Length - 1);//erase ','
            else
                deviceInfo = deviceInfo.Remove(deviceInfo.Length - 1);

            return "{" + deviceInfo + data + "}";
        }

		private CharcIndoorBike indoorBikeData;
        private CharcCSCMeasurement charcCSCMeasurement;
        private CharcCyclingPowerMeasurement cyclingPowerMeasurement;
		private CharcFitnessMachineControlPoint fitnessMachineControlPoint;
		private CharcHeartRateMeasurement heartRateMeasurement;
    }
}
