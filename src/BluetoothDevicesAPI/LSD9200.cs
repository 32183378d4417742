/*
 * Represents an indoor bike that reports through the indoor bike data and cycling power
 * characteristics and accepts resistance commands through the fitness machine control point. Each
 * public getter forwards to one parser. SetResistanceLevel only queues a write, which is drained
 * later through the registered GetPendingCommand.
 */
using UnityEngine;

namespace BluetoothDevicesAPI
{
    public class LSD9200 : BLEDevices
    {
		public LSD9200()
		{
			// Unlike FTMS and AFB6119, this device sets enable_pair.
			enable_pair = true;

			indoorBikeData = new CharcIndoorBike();
			AddServiceCharacteristic("1826", "2AD2", GATT_OP.NOTIFY, indoorBikeData.UpdateData);

			cyclingPowerMeasurement = new CharcCyclingPowerMeasurement();
			AddServiceCharacteristic("1818", "2A63", GATT_OP.NOTIFY, cyclingPowerMeasurement.UpdateData);

            fitnessMachineControlPoint = new CharcFitnessMachineControlPoint();
            AddServiceCharacteristic("1826", "2AD9", 8u, fitnessMachineControlPoint.UpdateData, fitnessMachineControlPoint.GetPendingCommand);
        }

        public override BLE_DEVICE GetDeviceType()
        {
            return BLE_DEVICE.LSD9200;
        }

        public float GetInstantaneousSpeed()
        {
			return indoorBikeData.GetInstantaneousSpeed();
        }

		public int GetTotalDistance()
		{
			return indoorBikeData.GetTotalDistance();
        }

        public void SetResistanceLevel(int resitance)
        {
			// The control point scales the level by 10 and truncates it to a single byte.
			fitnessMachineControlPoint.SetResistanceLevel(resitance);
		}

        public int GetInstantaneousPower()
        {
            return indoorBikeData.GetInstantaneousPower();
        }

        public uint GetCumulativeWheelRevolutions()
        {
            // Returns the raw count from the latest power packet, while the two revolution getters
            // below return holder averages.
            return cyclingPowerMeasurement.GetCumulativeWheelRevolutions();
        }

        public float GetWheelRevolutions()
        {
            return cyclingPowerMeasurement.GetWheelRevolutions();
        }
        public float GetCrankRevolutions()
        {
            return cyclingPowerMeasurement.GetCrankRevolutions();
        }

        public float GetAccumulatedTorque()
        {
            return cyclingPowerMeasurement.GetAccumulatedTorque();
        }

		private CharcIndoorBike indoorBikeData;
		private CharcCyclingPowerMeasurement cyclingPowerMeasurement;
		private CharcFitnessMachineControlPoint fitnessMachineControlPoint;
    }
}
