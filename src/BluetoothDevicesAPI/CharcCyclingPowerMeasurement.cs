/*
 * Parses cycling power measurement notifications (characteristic 2A63) into stored fields and
 * rolling revolution holders. UpdateData reads the 16-bit flags and the required signed power,
 * then walks paramsList bit by bit. It copies each flagged field's bytes into that field's entry
 * and feeds wheel and crank data into DataHolder instances. The getters read either those copied
 * bytes or the holders' averages, and GetData turns the present fields into items for the owning
 * device's brace-wrapped string.
 */
using System;
using UnityEngine;
using System.Linq;

namespace BluetoothDevicesAPI
{
	public class CharcCyclingPowerMeasurement
	{
		/// <summary>
		/// These are positions in paramsList, and they double as flag bit numbers.
		/// </summary>
		private const uint INDEX_PEDAL_POWER_BALANCE = 0;
		private const uint INDEX_BIT01 = 1;
		private const uint INDEX_ACCUMULATED_TORQUE = 2;
		private const uint INDEX_BIT03 = 3;
		private const uint INDEX_WHEEL_REVOLUTION_DATA = 4;
		private const uint INDEX_CRANK_REVOLUTION_DATA = 5;
		private const uint INDEX_EXTREME_FORCE_MAGNITUDES = 6;
		private const uint INDEX_EXTREME_TORQUE_MAGNITUDES = 7;
		private const uint INDEX_EXTREME_ANGLES = 8;
		private const uint INDEX_TOP_DEAD_SPOT_ANGLE = 9;
		private const uint INDEX_BOTTOM_DEAD_SPOT_ANGLE = 10;
		private const uint INDEX_ACCUMULATED_ENERGY = 11;

		/// <summary>
		/// Entry i matches flag bit i, so the order of this table is the wire order of the optional
		/// fields. Bits 1 and 3 (balance reference, torque source) carry no field, so they consume no bytes.
		/// </summary>
		private ParameterInfo[] paramsList =
            {
				new ParameterInfo {index = INDEX_PEDAL_POWER_BALANCE,	present = 0x00000001, is_present = false, mul = 0.5f,	type = VAL_TYPE.UINT8,  name="PedalPowerBalance" },
                new ParameterInfo {index = INDEX_BIT01,                 present = 0x00000001, is_present = false, mul = 0.0f,	type = VAL_TYPE.NONE,   name="None" },
				new ParameterInfo {index = INDEX_ACCUMULATED_TORQUE,    present = 0x00000001, is_present = false, mul = 0.03125f,type = VAL_TYPE.UINT16, name="AccumulatedTorque" },
				new ParameterInfo {index = INDEX_BIT03,                 present = 0x00000001, is_present = false, mul = 0.0f,	type = VAL_TYPE.NONE,   name="None" },
				new ParameterInfo {index = INDEX_WHEEL_REVOLUTION_DATA, present = 0x00000001, is_present = false, mul = 1.0f,	type = VAL_TYPE.ARR6B,  name="WheelRevolutionData" },
				new ParameterInfo {index = INDEX_CRANK_REVOLUTION_DATA, present = 0x00000001, is_present = false, mul = 1.0f,	type = VAL_TYPE.ARR4B,  name="CrankRevolutionData"},
				new ParameterInfo {index = INDEX_EXTREME_FORCE_MAGNITUDES,  present = 0x00000001, is_present = false, mul = 1.0f,  type = VAL_TYPE.ARR4B,  name="ExtremeForceMagnitudes" },
				new ParameterInfo {index = INDEX_EXTREME_TORQUE_MAGNITUDES,present = 0x00000001, is_present = false, mul = 1.0f,  type = VAL_TYPE.ARR4B,  name="ExtremeTorqueMagnitudes" },
                new ParameterInfo {index = INDEX_EXTREME_ANGLES,        present = 0x00000001, is_present = false, mul = 1.0f,   type = VAL_TYPE.ARR3B,  name="ExtremeAngles" },
				new ParameterInfo {index = INDEX_TOP_DEAD_SPOT_ANGLE,   present = 0x00000001, is_present = false, mul = 1.0f,   type = VAL_TYPE.UINT16, name="TopDeadSpotAngle" },
				new ParameterInfo {index = INDEX_BOTTOM_DEAD_SPOT_ANGLE,present = 0x00000001, is_present = false, mul = 1.0f,   type = VAL_TYPE.UINT16, name="BottomDeadSpotAngle" },
				new ParameterInfo {index = INDEX_ACCUMULATED_ENERGY,    present = 0x00000001, is_present = false, mul = 1.0f,   type = VAL_TYPE.UINT16, name="AccumulatedEnergy" },
			};

		/// <summary>
		/// Wheel and crank readings accumulate here, so GetWheelRevolutions and GetCrankRevolutions
		/// return the holder averages rather than the last sample. ResetDataHolder clears both.
		/// </summary>
		private DataHolder crankRevolutions;
		private DataHolder wheelRevolutions;

		public CharcCyclingPowerMeasurement()
		{
			// Each entry's buffer is preallocated at its field size, so the byte getters read
			// zeroed data before the first notification arrives.
			for(int i = 0; i < paramsList.Length; ++i)
			{
				int sz = ParseHelper.GetSizeInByte(paramsList[i].type);
				paramsList[i].bval = new byte[sz];
			}

			crankRevolutions = new DataHolder(1024);
			wheelRevolutions = new DataHolder(2048);
		}

		public string GetUUID()
		{
			return "2A63";
		}

		/// <summary>
		/// Set on the first notification and never cleared, so from then on GetData reports the
		/// last power value.
		/// </summary>
		private int InstantaneousPower;
		private bool existInstantaneousPower;
		public int UpdateData(byte[] data)
		{
			uint i = 0;
			int offset = 0;
			int size;
			// The flags occupy bytes 0-1 and the signed instantaneous power occupies bytes 2-3, so
			// optional fields start at offset 4.
			int flags = ParseHelper.GetIntVal(VAL_TYPE.UINT16, data);
			offset += 2;

			existInstantaneousPower = true;
			InstantaneousPower = ParseHelper.GetIntVal(VAL_TYPE.INT16, data, offset, false);
			offset += 2;

			// Bit i of the shifted flags selects paramsList[i]. For example, flags 0x0030 skips
			// entries 0-3, copies 6 wheel bytes at offset 4, then 4 crank bytes at offset 10, and
			// stops once flags reaches 0, after 14 bytes.
			while (flags != 0)
			{
                if ((flags & 0x0001) == paramsList[i].present)
                {
					size = ParseHelper.GetSizeInByte(paramsList[i].type);

					// A field that would run past the end of the packet ends parsing; fields
					// already copied from this packet are kept.
					if(size + offset > data.Length)
					{
						Debug.Log("Error length");
						break;
					}

					// is_present is never reset, so a field seen once stays in GetData output.
					paramsList[i].is_present = true;
					paramsList[i].bval = new byte[size];
					Array.Copy(data, offset, paramsList[i].bval, 0, size);

					UpdateDataHolder(i, paramsList[i].bval);

                    offset += size;
				}

				i++;
				flags >>= 1;
				// Flag bits above the last table entry are ignored.
				if (i >= paramsList.Length)
					break;
			}
			return 1;
		}

		private void UpdateDataHolder(uint index, byte[] data)
		{
			switch(index)
			{
				// Wheel data is a 32-bit cumulative count followed by a 16-bit event time.
				case INDEX_WHEEL_REVOLUTION_DATA:
					{
						uint cumul = ParseHelper.GetUIntVal(VAL_TYPE.UINT32, data, 0, false);
						uint timestamp = ParseHelper.GetUIntVal(VAL_TYPE.UINT16, data, 4, false);
						wheelRevolutions.Append(cumul, timestamp);
					}
					break;

				// Crank data is a 16-bit cumulative count followed by a 16-bit event time.
				case INDEX_CRANK_REVOLUTION_DATA:
					{
						uint cumul = ParseHelper.GetUIntVal(VAL_TYPE.UINT16, data, 0, false);
						uint timestamp = ParseHelper.GetUIntVal(VAL_TYPE.UINT16, data, 2, false);
						crankRevolutions.Append(cumul, timestamp);
					}
                    break;
			}
		}

		public void ResetDataHolder()
		{
			crankRevolutions.Reset();
			wheelRevolutions.Reset();
		}

		public uint GetCumulativeWheelRevolutions()
		{
			uint found = INDEX_WHEEL_REVOLUTION_DATA;
			// This reads the last copied wheel bytes, not the holder, so it returns the raw
			// cumulative count from the latest packet.
			return ParseHelper.GetUIntVal(VAL_TYPE.UINT32, paramsList[found].bval, 0, false);
		}

		public float GetAccumulatedTorque()
        {
			uint found = INDEX_ACCUMULATED_TORQUE;
			// The raw value is multiplied by 1/32; for example, a raw 320 gives 10.0.
			return ParseHelper.GetUIntVal(VAL_TYPE.UINT16, paramsList[found].bval, 0, false) * paramsList[found].mul;
		}

		public float GetWheelRevolutions()
		{
			return wheelRevolutions.GetAverage();
		}

		public float GetCrankRevolutions()
		{
			return crankRevolutions.GetAverage();
		}

		public string GetData()
        {
			string data = "";

			if(existInstantaneousPower)
            {
				data += ParseHelper.BuildItem("InstantaneousPower", InstantaneousPower);
			}

			for (int i = 0; i < paramsList.Length; i++)
			{
				if (paramsList[i].is_present)
				{
					// Only crank, wheel and torque are emitted; the default branch skips every
					// other present field.
					switch (paramsList[i].index)
					{
						case INDEX_CRANK_REVOLUTION_DATA:
							data += ParseHelper.BuildItem(paramsList[i].name, GetCrankRevolutions());
							break;
						case INDEX_WHEEL_REVOLUTION_DATA:
							data += ParseHelper.BuildItem(paramsList[i].name, GetWheelRevolutions());
							break;
						case INDEX_ACCUMULATED_TORQUE:
							data += ParseHelper.BuildItem(paramsList[i].name, GetAccumulatedTorque());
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
