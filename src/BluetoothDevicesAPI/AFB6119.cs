/*
 * Drives a fitness machine through a pair of serial-style characteristics under service FFF0.
 * Notifications on FFF1 feed CharcUartRXDraralin, and command frames queued in CharcUartTXDraralin
 * are handed out for FFF2 through its GetPendingCommand. SetData turns a JSON command into queued
 * frames. GetData both queues a sport-data poll and reports the last parsed values as one
 * brace-wrapped item string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class AFB6119 : BLEDevices
	{
		/// <summary>
		/// Inside this class, this nested type hides the namespace-level CommandInfo. JsonUtility
		/// fills its fields by exact name and leaves absent ones at 0 or null.
		/// </summary>
		[System.Serializable]
		public class CommandInfo
		{
			public string command;
			public int ResistanceLevel;
			public int incline;
		}

		public AFB6119()
		{
			enable_pair = false;

			uartRX = new CharcUartRXDraralin();
			AddServiceCharacteristic("FFF0", "FFF1", 8u, uartRX.UpdateData);

			uartTX = new CharcUartTXDraralin();
			AddServiceCharacteristic("FFF0", "FFF2", GATT_OP.WRITE, uartTX.UpdateData, uartTX.GetPendingCommand);
		}

		public override BLE_DEVICE GetDeviceType()
		{
			return BLE_DEVICE.AFB6119;
		}

		public string GetData()
		{
			string data = "";
			string deviceInfo = "";
			deviceInfo += ParseHelper.BuildItem("Name", DeviceInfo.DeviceName);
			deviceInfo += ParseHelper.BuildItem("Category", DeviceInfo.Category);
			deviceInfo += ParseHelper.BuildItem("GenericCategory", DeviceInfo.GenericCategory);

			// This call is made for its side effect: it queues one sport-data poll frame and adds
			// no text.
			data += uartTX.GetData();
			data += uartRX.GetData();

			if (data.Length > 0)
				data = data.Remove(data.Length - 1);//erase ','
			else
				deviceInfo = deviceInfo.Remove(deviceInfo.Length - 1);

			return "{" + deviceInfo + data + "}";
		}

		public void SetData(string data)
		{
			CommandInfo txt = JsonUtility.FromJson<CommandInfo>(data);

            // These are substring tests and the first match wins. For Stop, the stop frame is
            // queued before the clear-sport-mode frame, and the FIFO queue sends them in that
            // order.
            if (txt.command.Contains("Start"))
            {
				uartTX.SetStart();
			}
            else if (txt.command.Contains("Stop"))
            {
				uartTX.SetStop();
				uartTX.ClearSportMode();
			}
            else if (txt.command.Contains("SetData"))
            {
				uartTX.SetSportData(txt.ResistanceLevel, txt.incline);
			}
		}

		private CharcUartRXDraralin uartRX;
		private CharcUartTXDraralin uartTX;
	}
}
