/*
 * Holds a characteristic name and an optional service name, both stored in lowercase whatever case
 * the caller passes.
 */
using System;

namespace ArduinoBluetoothAPI
{
    public class BluetoothHelperCharacteristic
    {
        private string charc="";
        /// <summary>
        /// Stays empty unless the two-argument constructor or setService supplies a service.
        /// </summary>
        private string servc="";
        
        public BluetoothHelperCharacteristic(string name)
        {
            // A null name throws here, since ToLower is called on it.
            charc = name.ToLower();
        }

        public BluetoothHelperCharacteristic(string name,string service)
        {
            charc = name.ToLower();
            servc = service.ToLower();
        }

	//-----------------
	// Setters / getters

       public string getName()
        {
            return charc;
        }

        public string getService()
        {
            return servc;
        }

        public void setName(string name)
        {
            charc = name.ToLower();
        }

        public void setService(string service)
        {
            servc = service.ToLower();
        }
    }

}
