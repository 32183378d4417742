/*
 * Decodes indoor bike data notifications (characteristic 2AD2). UpdateData walks the 16-bit flag
 * word against paramsList and converts each present field to an integer raw value stored in its
 * entry. The getters scale that raw value by the entry's mul. GetData emits the seven supported
 * fields that have ever been present, and the owning device either reads the getters directly or
 * concatenates GetData's items into its own output.
 */
using System;
using UnityEngine;

namespace BluetoothDevicesAPI
{
    public class CharcIndoorBike
    {
        /// <summary>
        /// These are positions in paramsList, matching flag bit numbers.
        /// </summary>
        private const uint INDEX_INSTANTANEOUS_SPEED = 0;
        private const uint INDEX_AVERAGE_SPEED = 1;
        private const uint INDEX_INSTANTANEOUS_CADENCE = 2;
        private const uint INDEX_AVERAGE_CADENCE = 3;
        private const uint INDEX_TOTAL_DISTANCE = 4;
        private const uint INDEX_RESISTANCE_LEVEL = 5;
        private const uint INDEX_INSTANTANEOUS_POWER = 6;
        private const uint INDEX_AVERAGE_POWER = 7;
        private const uint INDEX_EXPENDED_ENERGY = 8;
        private const uint INDEX_HEART_RATE = 9;
        private const uint INDEX_METABOLIC_EQUIVALENT = 10;
        private const uint INDEX_ELAPSED_TIME = 11;
        private const uint INDEX_REMAINING_TIME = 12;

        /// <summary>
        /// Entry 0 has present set to 0, so instantaneous speed is read when flag bit 0 is clear;
        /// every other entry is read when its bit is set. mul converts the raw integer to the
        /// reported unit.
        /// </summary>
        private ParameterInfo[] paramsList =
		{
			new ParameterInfo {index = INDEX_INSTANTANEOUS_SPEED,   present = 0x00000000, is_present = false, mul = 0.01f,type = VAL_TYPE.UINT16, name="InstantaneousSpeed" },
			new ParameterInfo {index = INDEX_AVERAGE_SPEED,         present = 0x00000001, is_present = false, mul = 0.01f,type = VAL_TYPE.UINT16, name="AverageSpeed" },
			new ParameterInfo {index = INDEX_INSTANTANEOUS_CADENCE, present = 0x00000001, is_present = false, mul = 0.5f, type = VAL_TYPE.UINT16, name="InstantaneousCadence" },
			new ParameterInfo {index = INDEX_AVERAGE_CADENCE,       present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.UINT16, name="AverageCadence" },
			new ParameterInfo {index = INDEX_TOTAL_DISTANCE,        present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.UINT24, name="TotalDistance" },
			new ParameterInfo {index = INDEX_RESISTANCE_LEVEL,      present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.INT16,  name="ResistanceLevel" },
			new ParameterInfo {index = INDEX_INSTANTANEOUS_POWER,   present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.INT16,  name="InstantaneousPower" },
			new ParameterInfo {index = INDEX_AVERAGE_POWER,         present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.INT16,  name="AveragePower" },
			new ParameterInfo {index = INDEX_EXPENDED_ENERGY,       present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.ARR5B,  name="ExpendedEnergy" }, // total u16, per hour u16, per minute u8
			new ParameterInfo {index = INDEX_HEART_RATE,            present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.UINT8,  name="HeartRate" },
			new ParameterInfo {index = INDEX_METABOLIC_EQUIVALENT,  present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.UINT8,  name="MetabolicEquivalent" },
			new ParameterInfo {index = INDEX_ELAPSED_TIME,          present = 0x00000001, is_present = false, mul = 1.0f, type = VAL_TYPE.UINT16, name="ElapsedTime" }, 
			new ParameterInfo {index = INDEX_REMAINING_TIME,        present = 0x00000001, is_present = false, mul = 0.1f, type = VAL_TYPE.UINT16, name="RemainingTime" },
		};

		public string GetUUID()
        {
            return "2AD2";
        }

        public int UpdateData(byte[] data)
        {
            uint i = 0;
            // Fields start after the two flag bytes.
            int offset = 2;
			int size;
            int flags = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data);

			// The loop stops as soon as no set flag bits remain. For example, flags 0x0044 reads
			// speed (bit 0 clear) at offset 2, cadence at 4 and power at 6, and ends at offset 8
			// when the shifted flags reach 0.
			while (flags != 0)
			{
				if ((flags & 0x0001) == paramsList[i].present)
				{
					size = ParseHelper.GetSizeInByte(paramsList[i].type);

					// A field past the end of the packet stops parsing; earlier fields from this
					// packet are kept.
					if (size + offset > data.Length)
					{
						Debug.Log("Error length");
						break;
					}

					// This flag is never reset, so a field keeps appearing in GetData after its
					// last report.
					paramsList[i].is_present = true;
					byte[] temp = new byte[size];
					Array.Copy(data, offset, temp, 0, size);
					// Each field is copied into its own buffer so that GetIntVal reads it from
					// index 0.
					paramsList[i].value = ParseHelper.GetIntVal(paramsList[i].type, temp);
					offset += size;
				}

				i++;
				flags >>= 1;
				if (i >= paramsList.Length)
					break;
			}
			return 1;
        }

        public int GetHeartRate()
        {
			uint found = INDEX_HEART_RATE;
			// The cast truncates toward zero.
			return (int)(paramsList[found].value * paramsList[found].mul);
        }

		public float GetInstantaneousSpeed()
		{
			uint found = INDEX_INSTANTANEOUS_SPEED;
			// The raw value is in 0.01 steps: raw 2550 gives 25.5.
			return paramsList[found].value * paramsList[found].mul;
		}

		public float GetInstantaneousCadence()
        {
			uint found = INDEX_INSTANTANEOUS_CADENCE;
			// The raw value is in 0.5 steps: raw 181 gives 90.5.
			return paramsList[found].value * paramsList[found].mul;
		}

		public int GetTotalDistance()
		{
			uint found = INDEX_TOTAL_DISTANCE;
			return (int)(paramsList[found].value * paramsList[found].mul);
		}

		public int GetTotalEnergy()
		{
			uint found = INDEX_EXPENDED_ENERGY;
			// The total is the first 16 bits of the 5-byte field.
			return (int)((paramsList[found].value & 0xffff) * paramsList[found].mul);
		}

		public int GetElapsedTime()
		{
			uint found = INDEX_ELAPSED_TIME;
			return (int)(paramsList[found].value * paramsList[found].mul);
		}

		public int GetInstantaneousPower()
		{
			uint found = INDEX_INSTANTANEOUS_POWER;
			return (int)(paramsList[found].value * paramsList[found].mul);
		}

		public string GetData()
        {
			string data = "";

			// Fields not handled below, such as average speed or remaining time, are skipped by
			// the default branch even when present.
			for (int i = 0; i < paramsList.Length; i++)
			{
				if (paramsList[i].is_present)
				{
					switch (paramsList[i].index)
					{
						case INDEX_HEART_RATE:
							data += ParseHelper.BuildItem(paramsList[i].name, GetHeartRate());
							break;
						case INDEX_INSTANTANEOUS_SPEED:
							data += ParseHelper.BuildItem(paramsList[i].name, GetInstantaneousSpeed());
							break;
						case INDEX_TOTAL_DISTANCE:
							data += ParseHelper.BuildItem(paramsList[i].name, GetTotalDistance());
							break;
						case INDEX_EXPENDED_ENERGY:
							data += ParseHelper.BuildItem(paramsList[i].name, GetTotalEnergy());
							break;
						case INDEX_ELAPSED_TIME:
							data += ParseHelper.BuildItem(paramsList[i].name, GetElapsedTime());
							break;
						case INDEX_INSTANTANEOUS_CADENCE:
							data += ParseHelper.BuildItem(paramsList[i].name, GetInstantaneousCadence());
							break;
						case INDEX_INSTANTANEOUS_POWER:
							data += ParseHelper.BuildItem(paramsList[i].name, GetInstantaneousPower());
							break;
						default:
							continue;
					}
				}
			}

			return data;
		}
	}
}
