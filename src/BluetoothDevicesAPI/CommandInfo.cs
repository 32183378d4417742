/*
 * Represents one queued write: the GATT operation in op and its payload bytes.
 */
using UnityEngine;

namespace BluetoothDevicesAPI
{
	internal class CommandInfo
	{
		public bool run;
		public uint op;
		public byte[] data;
	}
}
