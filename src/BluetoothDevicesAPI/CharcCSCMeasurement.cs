/*
 * Parses Cycling Speed and Cadence measurement values. UpdateData reads a flag byte, copies each
 * present block into paramsList, and feeds the wheel and crank values into two DataHolder
 * instances. The getters return either a raw value from the last block or the holder's average,
 * and GetData formats the averages of the blocks seen so far.
 */
using System;

using UnityEngine;

namespace BluetoothDevicesAPI
{
    public class CharcCSCMeasurement
    {
        private const uint INDEX_WHEEL_REVOLUTION_DATA = 0;
        private const uint INDEX_CRANK_REVOLUTION_DATA = 1;

        /// <summary>
        /// Entry order must follow the flag bits, since entry 0 is read for bit 0 and entry 1 for
        /// bit 1; present is the bit value that means the block is in the message.
        /// </summary>
        private ParameterInfo[] paramsList = new ParameterInfo[]
        {
            new ParameterInfo() {  index = INDEX_WHEEL_REVOLUTION_DATA, present = 1, is_present = false,
                mul = 1.0f, type = VAL_TYPE.ARR6B, name = "WheelRevolutionData" },
            new ParameterInfo() {  index = INDEX_CRANK_REVOLUTION_DATA, present = 1, is_present = false,
                mul = 1.0f, type = VAL_TYPE.ARR4B, name = "CrankRevolutionData" },
        };

        private DataHolder crankRevolutions;
        private DataHolder wheelRevolutions;

        /// <summary>
        /// Pre-sizes every bval so that the cumulative getters have a zeroed buffer to read before
        /// any data arrives.
        /// </summary>
        public CharcCSCMeasurement()
        {
            for (int i = 0; i < paramsList.Length; i++)
            {
                int size = ParseHelper.GetSizeInByte(paramsList[i].type);
                paramsList[i].bval = new byte[size];
            }

            crankRevolutions = new DataHolder(1024);
            wheelRevolutions = new DataHolder(1024);
        }

        public string GetUUID()
        {
            return "2A5B";
        }

        /// <summary>
        /// Reads the flag byte, then walks its bits from the lowest, copying each present block
        /// from the current position. Example: flags 0x02 skip entry 0, then read the crank block
        /// starting at byte 1. If a block is longer than the remaining bytes, parsing stops and the
        /// blocks already read are kept. Always returns 1.
        /// </summary>
        public int UpdateData(byte[] data)
        {
            uint index = 0;
            int pos = 0;
            int val = ParseHelper.GetIntVal(VAL_TYPE.UINT8, data);
            pos++;

            while (val != 0)
            {
                if ((val & 1) == paramsList[index].present)
                {
                    int size = ParseHelper.GetSizeInByte(paramsList[index].type);
                    if (size + pos > data.Length)
                    {
                        Debug.Log("Error length");
                        break;
                    }
                    paramsList[index].bval = new byte[size];
                    paramsList[index].is_present = true;
                    Array.Copy(data, pos, paramsList[index].bval, 0, size);

                    UpdateDataHolder(index, paramsList[index].bval);

                    pos += size;
                }

                index++;
                val >>= 1;

                // Guards the loop against masks with high bits set. paramsList has only two
                // entries, so the loop stops at the end of the list.
                if (index >= paramsList.Length)
                {
                    break;
                }
            }

            return 1;
        }

        /// <summary>
        /// For a wheel block, bytes 0–3 go in as the first Append argument and bytes 4–5 as the
        /// second. For a crank block, bytes 0–1 and bytes 2–3 are used.
        /// </summary>
        private void UpdateDataHolder(uint index, byte[] data)
        {
            if (index == INDEX_WHEEL_REVOLUTION_DATA)
            {
                uint timestamp = ParseHelper.GetUIntVal(VAL_TYPE.UINT32, data);
                uint revolutions = ParseHelper.GetUIntVal(VAL_TYPE.UINT16, data, 4);
                wheelRevolutions.Append(timestamp, revolutions);
            }
            else if (index == INDEX_CRANK_REVOLUTION_DATA)
            {
                uint timestamp = ParseHelper.GetUIntVal(VAL_TYPE.UINT16, data);
                uint revolutions = ParseHelper.GetUIntVal(VAL_TYPE.UINT16, data, 2);
                crankRevolutions.Append(timestamp, revolutions);
            }
        }

        public void ResetDataHolder()
        {
            crankRevolutions.Reset();
            wheelRevolutions.Reset();
        }

        /// <summary>
        /// Reads the last raw block, not the holder, so before any wheel data it reads the zeroed
        /// buffer from the constructor.
        /// </summary>
        public uint GetCumulativeWheelRevolutions()
        {
            uint index = INDEX_WHEEL_REVOLUTION_DATA;
            return ParseHelper.GetUIntVal(VAL_TYPE.UINT32, paramsList[index].bval);
        }

        public uint GetCumulativeCrankRevolutions()
        {
            uint index = INDEX_CRANK_REVOLUTION_DATA;
            return ParseHelper.GetUIntVal(VAL_TYPE.UINT16, paramsList[index].bval);
        }

        public float GetWheelRevolutions()
        {
            return wheelRevolutions.GetAverage();
        }

        public float GetCrankRevolutions()
        {
            return crankRevolutions.GetAverage();
        }

        /// <summary>
        /// Includes only blocks that have appeared in some message, and concatenates the items as
        /// BuildItem returns them, with no separator added.
        /// </summary>
        public string GetData()
        {
            string data = "";

            for (int i = 0; i < paramsList.Length; i++)
            {
                if (paramsList[i].is_present == false)
                {
                    continue;
                }

                uint index = paramsList[i].index;
                if (index == INDEX_WHEEL_REVOLUTION_DATA)
                {
                    data += ParseHelper.BuildItem(paramsList[i].name, GetWheelRevolutions());
                }
                else if (index == INDEX_CRANK_REVOLUTION_DATA)
                {
                    data += ParseHelper.BuildItem(paramsList[i].name, GetCrankRevolutions());
                }
            }

            return data;
        }

    }
}
