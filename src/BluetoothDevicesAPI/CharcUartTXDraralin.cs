/*
 * Builds command frames for the machine's FFF2 characteristic and queues them in FIFO order for
 * the owning device to drain through GetPendingCommand. Each frame begins with 0xf2 and a code
 * byte and ends with a checksum from ParseHelper.CalcCSUM. GetData queues a sport-data poll
 * instead of returning data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class CharcUartTXDraralin
	{
		public string GetUUID()
		{
			return "FFF2";
		}

		private List<CommandInfo> commands = new List<CommandInfo>();

		/// <summary>
		/// Writes produce no state here, and the return value is always 1.
		/// </summary>
		public int UpdateData(byte[] data)
		{
			return 1;
		}

		public bool GetPendingCommand(out uint command, out byte[] data)
		{
			command = 0;
			data = new byte[0];

            if (commands.Count == 0)
				return false;

			command = commands[0].op;
			data = commands[0].data;
			commands.RemoveAt(0);

			return true;
		}

		public void SetStart()
		{
			CommandInfo command = new CommandInfo();

			// Bytes that are not assigned, here 4, 8 and 9, stay 0 from array creation.
			command.data = new byte[11];
			command.data[ 0] = 0xf2;
			command.data[ 1] = 0xc3;
			command.data[ 2] = 0x07;
			command.data[ 3] = 0x01;
			command.data[ 5] = 0x00;
			command.data[ 6] = 0x00;
			command.data[ 7] = 0x00;
			// The checksum is taken last, over the buffer with every other byte in place and the
			// checksum slot still 0.
			command.data[10] = ParseHelper.CalcCSUM(command.data);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}

		public void SetStop()
		{
			CommandInfo command = new CommandInfo();

			command.data = new byte[11];
			command.data[ 0] = 0xf2;
			command.data[ 1] = 0xc3;
			command.data[ 2] = 0x07;
			command.data[ 3] = 0x02;
			command.data[ 5] = 0x00;
			command.data[ 6] = 0x00;
			command.data[ 7] = 0x00;
			command.data[10] = ParseHelper.CalcCSUM(command.data);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}

		public void ClearSportMode()
        {
			CommandInfo command = new CommandInfo();
			command.data = new byte[17];
			command.data[ 0] = 0xf2;
			command.data[ 1] = 0xc4;
			command.data[ 2] = 0x0d;
			command.data[ 3] = 0x00;
			command.data[ 5] = 0x00;
			command.data[ 6] = 0x00;
			command.data[ 7] = 0x00;
			command.data[16] = ParseHelper.CalcCSUM(command.data);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}

		public void GetSportData()
		{
			CommandInfo command = new CommandInfo();
			command.data = new byte[11];
			command.data[ 0] = 0xf2;
			command.data[ 1] = 0xc3;
			command.data[ 2] = 0x07;
			command.data[ 3] = 0x00;
			command.data[ 5] = 0x00;
			command.data[ 6] = 0x00;
			command.data[ 7] = 0x00;
			command.data[10] = ParseHelper.CalcCSUM(command.data);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}

		/// <summary>
		/// Level and incline are each truncated to one byte, and watt is written high byte first:
		/// 300 W puts 0x01 at byte 6 and 0x2C at byte 7.
		/// </summary>
		public void SetSportData( int level, int incline = 0, int watt = 0)
		{
			CommandInfo command = new CommandInfo();
			//sport data command F2C3 0704 XX YY PPPP 00 00 CS //level xx, incline YY, power PPPP watts
			command.data = new byte[11];
			command.data[0] = 0xf2;
			command.data[1] = 0xc3;
			command.data[2] = 0x07;
			command.data[3] = 0x04;
			command.data[4] = (byte)((level) & 0xff);
			command.data[5] = (byte)((incline) & 0xff);
			command.data[6] = (byte)((watt >> 8) & 0xff);
			command.data[7] = (byte)((watt >> 0) & 0xff);
			command.data[8] = 0x00;
			command.data[9] = 0x00;
			command.data[10] = ParseHelper.CalcCSUM(command.data);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}

		public string GetData()
		{
			string data = "";
			// Each call queues one poll frame, so frames pile up if the queue is drained more
			// slowly than this method is called.
			GetSportData();
			return data;
		}
	}

}
