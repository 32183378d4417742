using System;
using System.Globalization;
using System.Text;

namespace BluetoothDevicesAPI
{
	public enum BLE_DEVICE
	{
		NONE,
		AFB6119,
		AFB6319,
		LSD9200,
		FTMS,
		BK6SC
	}

	/// <summary>
	/// Operations of a registered characteristic, with the bit values BLEDevices tests: 2 is its
	/// FLAG_WRITE, 4 and 8 subscribe (8 is what the indicating characteristics pass).
	/// </summary>
	public static class GATT_OP
	{
		public const uint WRITE = 2;
		public const uint NOTIFY = 4;
	}

	/// <summary>
	/// Wire types of characteristic fields; ARR*B are opaque byte groups of that length, NONE a flag
	/// bit that carries no field.
	/// </summary>
	public enum VAL_TYPE
	{
		NONE,
		UINT8,
		UINT16,
		UINT24,
		UINT32,
		INT16,
		ARR3B,
		ARR4B,
		ARR5B,
		ARR6B
	}

	/// <summary>
	/// One optional field of a characteristic: index is its flag bit, present the bit value that
	/// means the field is there, bval its last raw bytes and value its last integer.
	/// </summary>
	public class ParameterInfo
	{
		public uint index;
		public int present;
		public bool is_present;
		public float mul;
		public VAL_TYPE type;
		public string name;
		public byte[] bval;
		public int value;
	}

	/// <summary>
	/// Byte-level helpers shared by the characteristic parsers and command builders.
	/// </summary>
	public static class ParseHelper
	{
		public static int GetSizeInByte(VAL_TYPE type)
		{
			switch (type)
			{
				case VAL_TYPE.UINT8: return 1;
				case VAL_TYPE.UINT16: return 2;
				case VAL_TYPE.INT16: return 2;
				case VAL_TYPE.UINT24: return 3;
				case VAL_TYPE.ARR3B: return 3;
				case VAL_TYPE.UINT32: return 4;
				case VAL_TYPE.ARR4B: return 4;
				case VAL_TYPE.ARR5B: return 5;
				case VAL_TYPE.ARR6B: return 6;
				default: return 0;
			}
		}

		/// <summary>
		/// Reads the value at pos: little-endian as the GATT specifications write, big-endian for the
		/// UART frames. Opaque arrays give their first four bytes at most.
		/// </summary>
		public static uint GetUIntVal(VAL_TYPE type, byte[] data, int pos = 0, bool bigEndian = false)
		{
			int size = Math.Min(GetSizeInByte(type), 4);
			uint val = 0;
			for (int i = 0; i < size; i++)
			{
				uint b = data[pos + i];
				if (bigEndian)
					val = (val << 8) | b;
				else
					val |= b << (8 * i);
			}
			return val;
		}

		public static int GetIntVal(VAL_TYPE type, byte[] data, int pos = 0, bool bigEndian = false)
		{
			uint val = GetUIntVal(type, data, pos, bigEndian);
			if (type == VAL_TYPE.INT16)
				return (short)val;
			return (int)val;
		}

		// One JSON member followed by a comma; callers cut the last comma.
		public static string BuildItem(string name, string value)
		{
			if (value == null)
				return "\"" + name + "\":null,";
			return "\"" + name + "\":\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\",";
		}

		public static string BuildItem(string name, int value)
		{
			return "\"" + name + "\":" + value.ToString(CultureInfo.InvariantCulture) + ",";
		}

		public static string BuildItem(string name, float value)
		{
			if (float.IsNaN(value) || float.IsInfinity(value))
				value = 0;
			return "\"" + name + "\":" + value.ToString(CultureInfo.InvariantCulture) + ",";
		}

		/// <summary>
		/// The UART frame checksum: the low byte of the sum of every byte before the last.
		/// </summary>
		public static byte CalcCSUM(byte[] data)
		{
			int sum = 0;
			for (int i = 0; i < data.Length - 1; i++)
				sum += data[i];
			return (byte)(sum & 0xff);
		}

		// "0AFF" for {0x0A, 0xFF}: two digits per byte, no separators.
		public static string ToHexString(byte[] data)
		{
			if (data == null)
				return "";
			var sb = new StringBuilder(data.Length * 2);
			foreach (byte b in data)
				sb.Append(b.ToString("X2"));
			return sb.ToString();
		}

		// "0A FF" for logs.
		public static string ToHexStr(byte[] data)
		{
			if (data == null)
				return "";
			var sb = new StringBuilder(data.Length * 3);
			for (int i = 0; i < data.Length; i++)
			{
				if (i > 0)
					sb.Append(' ');
				sb.Append(data[i].ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Names the result codes of a Fitness Machine Control Point response.
		/// </summary>
		public static string GetErrName(int code)
		{
			switch (code)
			{
				case 0x01: return "Success";
				case 0x02: return "Op Code not supported";
				case 0x03: return "Invalid Parameter";
				case 0x04: return "Operation Failed";
				case 0x05: return "Control Not Permitted";
				default: return "Unknown result " + code;
			}
		}
	}
}
