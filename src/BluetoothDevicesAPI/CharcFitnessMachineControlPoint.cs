/*
 * Handles the fitness machine control point. The setters queue write commands in a FIFO list that
 * the owning device drains through GetPendingCommand, and UpdateData interprets the replies.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BluetoothDevicesAPI
{
	public class CharcFitnessMachineControlPoint
	{
		private const byte OP_CODE_RESET_SETTING = 0x01;
        private const byte OP_CODE_SET_TARGET_SPEED = 0x02;
        private const byte OP_CODE_SET_TARGET_INCLINATION = 0x03;
        private const byte OP_CODE_SET_TARGET_RESISTANCE = 0x04;
        private const byte OP_CODE_SET_TARGET_POWER = 0x05;
		private const byte OP_CODE_RESPONSE = 0x80;

		public string GetUUID()
		{
			return "2AD9";
		}

		public int UpdateData(byte[] data)
		{
			int ret = 1;
            Debug.Log("============ New value : [" + ParseHelper.ToHexStr(data) + "] Length " + data.Length);
			// Replies shorter than 3 bytes return -1. A response frame returns its result byte, so
			// [0x80, 0x04, 0x01] returns 1, and any other frame returns 1.
			if (data.Length < 3)
				return -1;
            if (data[0] == OP_CODE_RESPONSE)
            {
                ret = data[2];
            }
            Debug.Log("==== " + ParseHelper.GetErrName(ret));
            return ret;
		}

		private List<CommandInfo> commands = new List<CommandInfo>();
        public bool GetPendingCommand(out uint command, out byte[] data)
        {
            command = 0;
            // Both outputs are always assigned, so callers get an empty payload when nothing is
            // queued.
            data = new byte[0];

            if (commands.Count == 0)
                return false;

            command = commands[0].op;
            data = commands[0].data;
            commands.RemoveAt(0);

            return true;
        }

        public void SetResistanceLevel(int level)
        {
			CommandInfo command = new CommandInfo();
			command.data = new byte[2];
			command.data[0] = OP_CODE_SET_TARGET_RESISTANCE;
			// The level is scaled by 10 and truncated to one byte: level 5 sends 50, but level 30
			// sends 300 & 0xff = 44.
			command.data[1] = (byte)((level * 10) & 0xff);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}

		public void SetPowerTarget(int level)
		{
			CommandInfo command = new CommandInfo();
			command.data = new byte[3];
			command.data[0] = OP_CODE_SET_TARGET_POWER;
			// Power is sent low byte first: 250 W gives [0x05, 0xFA, 0x00].
			command.data[1] = (byte)((level) & 0xff);
			command.data[2] = (byte)((level >> 8) & 0xff);
			command.op = GATT_OP.WRITE;
			commands.Add(command);
		}
	}
}
