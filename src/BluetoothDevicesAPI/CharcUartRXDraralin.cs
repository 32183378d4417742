/*
 * Decodes the machine's notification frames on FFF1 into per-field state and reports a fixed set
 * of those fields as items. Only frames with code 0xd3 change state, and each field is read at a
 * fixed offset from byte 3 onward. GetData always emits eight items, which are zeros until the
 * first status frame arrives.
 */
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class CharcUartRXDraralin
	{
		public string GetUUID()
		{
			return "FFF1";
		}

		private int error_code;
		private int data_flag;
		private float distance;
		private int calories;
		private int watt;
		private int hrc;
		private float speed;
		private int strokes;
		private int incline;
		private int level;
		private int rpm;
		private int spm;
		private int sport_mode;
		private int status;

		public int UpdateData(byte[] data)
		{
			// Every path returns 1, whether the frame was parsed or rejected.
			if(data.Length < 4)
            {
				Debug.Log("Error message length");
				return 1;
			}

			byte START_FLAG = data[0];
			int CODE = data[1];

			// A wrong start byte is only logged, and parsing continues.
			if (START_FLAG != 0xf2)
			{
				Debug.Log("Error message start byte");
			}

			if (CODE == 0xd3)
			{
				// Status frames shorter than 20 bytes are dropped; longer ones are logged and
				// their first 20 bytes are parsed.
				if (data.Length != 20)
				{
					Debug.Log("Error message length");
					if (data.Length < 20)
						return 1;
				}

				error_code = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 3, false);
				data_flag = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 4, false);
				distance = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, 5, true) * 0.01f;
				calories = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, 7, true);
				watt = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, 9, true);
				hrc = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 11, false);
				speed = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, 12, true) * 0.1f;
				strokes = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, 12, true);
				incline = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 14, false);
				level = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 15, false);
				rpm = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data, 16, true);
				// Byte 18 packs the mode in the bits above bit 1 and the status in bits 0-1: 0x0D
				// gives mode 3, status 1.
				sport_mode = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 18, false);
				sport_mode >>= 2;
				status = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data, 18, false);
				status &= 0x3;
				Debug.Log(string.Format("speed {0}, strokes {1}, rpm {2}, distance {3}, mode {4}", speed, strokes, rpm, distance, sport_mode));
			}

			return 1;
		}

		public string GetData()
		{
			string data = "";
			data += ParseHelper.BuildItem("InstantaneousSpeed", speed);
			data += ParseHelper.BuildItem("TotalDistance", distance);
			data += ParseHelper.BuildItem("InstantaneousPower",watt);
			data += ParseHelper.BuildItem("TotalEnergy",calories);
			data += ParseHelper.BuildItem("InstantaneousCadence", rpm);
			data += ParseHelper.BuildItem("ResistanceLevel", level);
			data += ParseHelper.BuildItem("SportMode", sport_mode);
			data += ParseHelper.BuildItem("SportStatus", status);
			return data;
		}
	}
}
