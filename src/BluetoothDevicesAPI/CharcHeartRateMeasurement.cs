/*
 * Decodes heart rate measurement notifications (characteristic 2A37) and keeps only the
 * beats-per-minute value. Once a packet has arrived, it reports that value as a HeartRateBPM item.
 */
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class CharcHeartRateMeasurement
	{
		private const int INDEX_HEART_RATE_VALUE_FORMAT = 0;
        private const int INDEX_SENSOR_CONTACT_STATUS = 1;
        private const int INDEX_ENERGY_EXPENDED_STATUS = 3;
        private const int INDEX_RR_INTERVAL = 4;

        private const int MASK_SENSOR_CONTACT_STATUS = 0x6;

        private int bpm;
        private bool existBPM;

		public CharcHeartRateMeasurement()
		{
		}

		public string GetUUID()
		{
			return "2A37";
		}

		public int UpdateData(byte[] data)
		{
			int offset = 0;
			int flags = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data);
			offset += 1;
			existBPM = true;
			// If flag bit 0 is clear, the value is one byte at offset 1; if it is set, the value
			// is two bytes. For example, flags 0x00 followed by 0x48 gives 72 bpm.
			if ((flags & (0x1 << INDEX_HEART_RATE_VALUE_FORMAT)) == 0x0)
            {
				bpm = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, offset, false);
				offset += 1;
			}
			else
			{
				bpm = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, offset, false);
				offset += 2;
			}

			return 1;
		}

		public int GetHeartRateBPM()
		{
			return bpm;
		}

		public string GetData()
        {
			string data = "";
			if (existBPM)
				data += ParseHelper.BuildItem("HeartRateBPM", GetHeartRateBPM());
			return data;
		}
	}
}
