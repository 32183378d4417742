/*
 * Groups characteristic objects under one service name, which is stored lowercased both at
 * construction and in setName.
 */
using System;
using System.Collections.Generic;

namespace ArduinoBluetoothAPI
{
    public class BluetoothHelperService
    {
        private string servc="";
        private LinkedList<BluetoothHelperCharacteristic> listCharc = new LinkedList<BluetoothHelperCharacteristic>();

        public BluetoothHelperService(string name)
        {
            servc = name.ToLower();
        }

        public void addCharacteristic(BluetoothHelperCharacteristic characteristic)
        {
            // Appends in call order. Duplicates, null, and a characteristic whose own service name
            // differs are all accepted.
            listCharc.AddLast(characteristic);
        }

        //--------------
        // setters / getters
        public string getName()
        {
            return servc;
        }

        public void setName(string name)
        {
            servc = name.ToLower();
        }

        public LinkedList<BluetoothHelperCharacteristic> getCharacteristics()
        {
            // Returns the internal list itself, so changes made by the caller alter this service's
            // characteristics.
            return listCharc;
        }
    }
}
