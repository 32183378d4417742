/*
 * Turns numeric Bluetooth LE identifiers into readable device category names by searching four
 * static lookup tables one row at a time. An appearance value is resolved either coarsely, by its
 * top ten bits against the category table, or exactly, by its full value against the generic
 * table. A comma-separated list of hex service identifiers is resolved against the service table
 * or, together with the device's advertised name, against the device table. Each lookup returns
 * the name in row 0 of its table when nothing matches, so each table must keep its fallback row
 * first. The shown methods only read the tables, so the methods can be called in any order.
 */
using System;
using UnityEngine;

namespace ArduinoBluetoothAPI
{
	/// <summary>
	/// Stateless helpers: the tables are filled once by static initializers and the four lookup
	/// methods only read them.
	/// </summary>
	internal static class BluetoothLEAppearance
	{
		/// <summary>
		/// One table row: a numeric key compared with a shifted or parsed input value, and the text
		/// returned on a match. Names may repeat across rows; only id decides a match.
		/// </summary>
		private struct idsMap {
			/// <summary>
			/// Compared with ==, and each lookup returns on its first hit, so row order decides the
			/// winner if two rows ever share an id.
			/// </summary>
			public int id;
			public string name;
		}
		/// <summary>
		/// Keyed by the top ten bits of an appearance value (appearance &gt;&gt; 6), so keys run
		/// from 0 to at most 0x3FF. The table has gaps, for example 0x2C through 0x30, and keys in
		/// a gap fall through to row 0. Row 0 must stay first because getCategory returns its name
		/// as the fallback.
		/// </summary>
		private static idsMap[] CategoryMap = {
			new idsMap () { id = 0x00, name = "Unknown" },
			new idsMap () { id = 0x01, name = "Phone" },
			new idsMap () { id = 0x02, name = "Computer" },
			new idsMap () { id = 0x03, name = "Watch" },
			new idsMap () { id = 0x04, name = "Clock" },
			new idsMap () { id = 0x05, name = "Display" },
			new idsMap () { id = 0x06, name = "Remote Control" },
			new idsMap () { id = 0x07, name = "Eye-glasses" },
			new idsMap () { id = 0x08, name = "Tag" },
			new idsMap () { id = 0x09, name = "Keyring" },
			new idsMap () { id = 0x0A, name = "Media Player" },
			new idsMap () { id = 0x0B, name = "Barcode Scanner" },
			new idsMap () { id = 0x0C, name = "Thermometer" },
			new idsMap () { id = 0x0D, name = "Heart Rate Sensor" },
			new idsMap () { id = 0x0E, name = "Blood Pressure" },
			new idsMap () { id = 0x0F, name = "Human Interface Device" },
			new idsMap () { id = 0x10, name = "Glucose Meter" },
			new idsMap () { id = 0x11, name = "Running Walking Sensor" },
			new idsMap () { id = 0x12, name = "Cycling" },
			new idsMap () { id = 0x13, name = "Control Device" },
			new idsMap () { id = 0x14, name = "Network Device" },
			new idsMap () { id = 0x15, name = "Sensor" },
			new idsMap () { id = 0x16, name = "Light Fixtures" },
			new idsMap () { id = 0x17, name = "Fan" },
			new idsMap () { id = 0x18, name = "HVAC" },
			new idsMap () { id = 0x19, name = "Air Conditioning" },
			new idsMap () { id = 0x1A, name = "Humidifier" },
			new idsMap () { id = 0x1B, name = "Heating" },
			new idsMap () { id = 0x1C, name = "Access Control" },
			new idsMap () { id = 0x1D, name = "Motorized Device" },
			new idsMap () { id = 0x1E, name = "Power Device" },
			new idsMap () { id = 0x1F, name = "Light Source" },
			new idsMap () { id = 0x20, name = "Window Covering" },
			new idsMap () { id = 0x21, name = "Audio Sink" },
			new idsMap () { id = 0x22, name = "Audio Source" },
			new idsMap () { id = 0x23, name = "Motorized Vehicle" },
			new idsMap () { id = 0x24, name = "Domestic Appliance" },
			new idsMap () { id = 0x25, name = "Wearable Audio Device" },
			new idsMap () { id = 0x26, name = "Aircraft" },
			new idsMap () { id = 0x27, name = "AV Equipment" },
			new idsMap () { id = 0x28, name = "Display Equipment" },
			new idsMap () { id = 0x29, name = "Hearing aid" },
			new idsMap () { id = 0x2A, name = "Gaming" },
			new idsMap () { id = 0x2B, name = "Signage" },
			new idsMap () { id = 0x31, name = "Pulse Oximeter" },
			new idsMap () { id = 0x32, name = "Weight Scale" },
			new idsMap () { id = 0x33, name = "Personal Mobility Device" },
			new idsMap () { id = 0x34, name = "Continuous Glucose Monitor" },
			new idsMap () { id = 0x35, name = "Insulin Pump" },
			new idsMap () { id = 0x36, name = "Medication Delivery" },
			new idsMap () { id = 0x51, name = "Outdoor Sports Activity" }
		};
		/// <summary>
		/// Keyed by the full 16-bit appearance value. Each id is a category key shifted left six
		/// bits plus a subcategory in the low six bits: 0x0D &lt;&lt; 6 = 0x340 gives Generic Heart
		/// Rate Sensor, and 0x340 + 1 = 0x341 gives Heart Rate Belt. Some names repeat under
		/// different ids, such as Radiator at 0x605 and 0x6C1. Row 0 is the fallback for
		/// getGenericCategory.
		/// </summary>
		private static idsMap[] GenericCategoryMap = {
			new idsMap () { id = 0x00, name = "Generic Unknown" },
			new idsMap () { id = 0x40, name = "Generic Phone" },
			new idsMap () { id = 0x80, name = "Generic Computer" },
			new idsMap () { id = 0x81, name = "Desktop Workstation" },
			new idsMap () { id = 0x82, name = "Server-class Computer" },
			new idsMap () { id = 0x83, name = "Laptop" },
			new idsMap () { id = 0x84, name = "Handheld PC/PDA (clamshell)" },
			new idsMap () { id = 0x85, name = "Palm-size PC/PDA" },
			new idsMap () { id = 0x86, name = "Wearable computer (watch size)" },
			new idsMap () { id = 0x87, name = "Tablet" },
			new idsMap () { id = 0x88, name = "Docking Station" },
			new idsMap () { id = 0x89, name = "All in One" },
			new idsMap () { id = 0x8A, name = "Blade Server" },
			new idsMap () { id = 0x8B, name = "Convertible" },
			new idsMap () { id = 0x8C, name = "Detachable" },
			new idsMap () { id = 0x8D, name = "IoT Gateway" },
			new idsMap () { id = 0x8E, name = "Mini PC" },
			new idsMap () { id = 0x8F, name = "Stick PC" },
			new idsMap () { id = 0xC0, name = "Generic Watch" },
			new idsMap () { id = 0xC1, name = "Sports Watch" },
			new idsMap () { id = 0xC2, name = "Smartwatch" },
			new idsMap () { id = 0x100, name = "Generic Clock" },
			new idsMap () { id = 0x140, name = "Generic Display" },
			new idsMap () { id = 0x180, name = "Generic Remote Control" },
			new idsMap () { id = 0x1C0, name = "Generic Eye-glasses" },
			new idsMap () { id = 0x200, name = "Generic Tag" },
			new idsMap () { id = 0x240, name = "Generic Keyring" },
			new idsMap () { id = 0x280, name = "Generic Media Player" },
			new idsMap () { id = 0x2C0, name = "Generic Barcode Scanner" },
			new idsMap () { id = 0x300, name = "Generic Thermometer" },
			new idsMap () { id = 0x301, name = "Ear Thermometer" },
			new idsMap () { id = 0x340, name = "Generic Heart Rate Sensor" },
			new idsMap () { id = 0x341, name = "Heart Rate Belt" },
			new idsMap () { id = 0x380, name = "Generic Blood Pressure" },
			new idsMap () { id = 0x381, name = "Arm Blood Pressure" },
			new idsMap () { id = 0x382, name = "Wrist Blood Pressure" },
			new idsMap () { id = 0x3C0, name = "Generic Human Interface Device" },
			new idsMap () { id = 0x3C1, name = "Keyboard" },
			new idsMap () { id = 0x3C2, name = "Mouse" },
			new idsMap () { id = 0x3C3, name = "Joystick" },
			new idsMap () { id = 0x3C4, name = "Gamepad" },
			new idsMap () { id = 0x3C5, name = "Digitizer Tablet" },
			new idsMap () { id = 0x3C6, name = "Card Reader" },
			new idsMap () { id = 0x3C7, name = "Digital Pen" },
			new idsMap () { id = 0x3C8, name = "Barcode Scanner" },
			new idsMap () { id = 0x3C9, name = "Touchpad" },
			new idsMap () { id = 0x3CA, name = "Presentation Remote" },
			new idsMap () { id = 0x400, name = "Generic Glucose Meter" },
			new idsMap () { id = 0x440, name = "Generic Running Walking Sensor" },
			new idsMap () { id = 0x441, name = "In-Shoe Running Walking Sensor" },
			new idsMap () { id = 0x442, name = "On-Shoe Running Walking Sensor" },
			new idsMap () { id = 0x443, name = "On-Hip Running Walking Sensor" },
			new idsMap () { id = 0x480, name = "Generic Cycling" },
			new idsMap () { id = 0x481, name = "Cycling Computer" },
			new idsMap () { id = 0x482, name = "Speed Sensor" },
			new idsMap () { id = 0x483, name = "Cadence Sensor" },
			new idsMap () { id = 0x484, name = "Power Sensor" },
			new idsMap () { id = 0x485, name = "Speed and Cadence Sensor" },
			new idsMap () { id = 0x4C0, name = "Generic Control Device" },
			new idsMap () { id = 0x4C1, name = "Switch" },
			new idsMap () { id = 0x4C2, name = "Multi-switch" },
			new idsMap () { id = 0x4C3, name = "Button" },
			new idsMap () { id = 0x4C4, name = "Slider" },
			new idsMap () { id = 0x4C5, name = "Rotary Switch" },
			new idsMap () { id = 0x4C6, name = "Touch Panel" },
			new idsMap () { id = 0x4C7, name = "Single Switch" },
			new idsMap () { id = 0x4C8, name = "Double Switch" },
			new idsMap () { id = 0x4C9, name = "Triple Switch" },
			new idsMap () { id = 0x4CA, name = "Battery Switch" },
			new idsMap () { id = 0x4CB, name = "Energy Harvesting Switch" },
			new idsMap () { id = 0x4CC, name = "Push Button" },
			new idsMap () { id = 0x500, name = "Generic Network Device" },
			new idsMap () { id = 0x501, name = "Access Point" },
			new idsMap () { id = 0x502, name = "Mesh Device" },
			new idsMap () { id = 0x503, name = "Mesh Network Proxy" },
			new idsMap () { id = 0x540, name = "Generic Sensor" },
			new idsMap () { id = 0x541, name = "Motion Sensor" },
			new idsMap () { id = 0x542, name = "Air quality Sensor" },
			new idsMap () { id = 0x543, name = "Temperature Sensor" },
			new idsMap () { id = 0x544, name = "Humidity Sensor" },
			new idsMap () { id = 0x545, name = "Leak Sensor" },
			new idsMap () { id = 0x546, name = "Smoke Sensor" },
			new idsMap () { id = 0x547, name = "Occupancy Sensor" },
			new idsMap () { id = 0x548, name = "Contact Sensor" },
			new idsMap () { id = 0x549, name = "Carbon Monoxide Sensor" },
			new idsMap () { id = 0x54A, name = "Carbon Dioxide Sensor" },
			new idsMap () { id = 0x54B, name = "Ambient Light Sensor" },
			new idsMap () { id = 0x54C, name = "Energy Sensor" },
			new idsMap () { id = 0x54D, name = "Color Light Sensor" },
			new idsMap () { id = 0x54E, name = "Rain Sensor" },
			new idsMap () { id = 0x54F, name = "Fire Sensor" },
			new idsMap () { id = 0x550, name = "Wind Sensor" },
			new idsMap () { id = 0x551, name = "Proximity Sensor" },
			new idsMap () { id = 0x552, name = "Multi-Sensor" },
			new idsMap () { id = 0x553, name = "Flush mounted sensor" },
			new idsMap () { id = 0x554, name = "Ceiling mounted sensor" },
			new idsMap () { id = 0x555, name = "Wall mounted sensor" },
			new idsMap () { id = 0x556, name = "Multisensor" },
			new idsMap () { id = 0x557, name = "Energy Meter" },
			new idsMap () { id = 0x558, name = "Flame Detector" },
			new idsMap () { id = 0x559, name = "Vehicle Tire Pressure Sensor" },
			new idsMap () { id = 0x580, name = "Generic Light Fixtures" },
			new idsMap () { id = 0x581, name = "Wall Light" },
			new idsMap () { id = 0x582, name = "Ceiling Light" },
			new idsMap () { id = 0x583, name = "Floor Light" },
			new idsMap () { id = 0x584, name = "Cabinet Light" },
			new idsMap () { id = 0x585, name = "Desk Light" },
			new idsMap () { id = 0x586, name = "Troffer Light" },
			new idsMap () { id = 0x587, name = "Pendant Light" },
			new idsMap () { id = 0x588, name = "In-ground Light" },
			new idsMap () { id = 0x589, name = "Flood Light" },
			new idsMap () { id = 0x58A, name = "Underwater Light" },
			new idsMap () { id = 0x58B, name = "Bollard with Light" },
			new idsMap () { id = 0x58C, name = "Pathway Light" },
			new idsMap () { id = 0x58D, name = "Garden Light" },
			new idsMap () { id = 0x58E, name = "Pole-top Light" },
			new idsMap () { id = 0x58F, name = "Spotlight" },
			new idsMap () { id = 0x590, name = "Linear Light" },
			new idsMap () { id = 0x591, name = "Street Light" },
			new idsMap () { id = 0x592, name = "Shelves Light" },
			new idsMap () { id = 0x593, name = "Bay Light" },
			new idsMap () { id = 0x594, name = "Emergency Exit Light" },
			new idsMap () { id = 0x595, name = "Light controller" },
			new idsMap () { id = 0x596, name = "Light driver" },
			new idsMap () { id = 0x597, name = "Bulb" },
			new idsMap () { id = 0x598, name = "Low-bay Light" },
			new idsMap () { id = 0x599, name = "High-bay Light" },
			new idsMap () { id = 0x5C0, name = "Generic Fan" },
			new idsMap () { id = 0x5C1, name = "Ceiling Fan" },
			new idsMap () { id = 0x5C2, name = "Axial Fan" },
			new idsMap () { id = 0x5C3, name = "Exhaust Fan" },
			new idsMap () { id = 0x5C4, name = "Pedestal Fan" },
			new idsMap () { id = 0x5C5, name = "Desk Fan" },
			new idsMap () { id = 0x5C6, name = "Wall Fan" },
			new idsMap () { id = 0x600, name = "Generic HVAC" },
			new idsMap () { id = 0x601, name = "Thermostat" },
			new idsMap () { id = 0x602, name = "Humidifier" },
			new idsMap () { id = 0x603, name = "De-humidifier" },
			new idsMap () { id = 0x604, name = "Heater" },
			new idsMap () { id = 0x605, name = "Radiator" },
			new idsMap () { id = 0x606, name = "Boiler" },
			new idsMap () { id = 0x607, name = "Heat pump" },
			new idsMap () { id = 0x608, name = "Infrared heater" },
			new idsMap () { id = 0x609, name = "Radiant panel heater" },
			new idsMap () { id = 0x60A, name = "Fan heater" },
			new idsMap () { id = 0x60B, name = "Air curtain" },
			new idsMap () { id = 0x640, name = "Generic Air Conditioning" },
			new idsMap () { id = 0x680, name = "Generic Humidifier" },
			new idsMap () { id = 0x6C0, name = "Generic Heating" },
			new idsMap () { id = 0x6C1, name = "Radiator" },
			new idsMap () { id = 0x6C2, name = "Boiler" },
			new idsMap () { id = 0x6C3, name = "Heat Pump" },
			new idsMap () { id = 0x6C4, name = "Infrared Heater" },
			new idsMap () { id = 0x6C5, name = "Radiant Panel Heater" },
			new idsMap () { id = 0x6C6, name = "Fan Heater" },
			new idsMap () { id = 0x6C7, name = "Air Curtain" },
			new idsMap () { id = 0x700, name = "Generic Access Control" },
			new idsMap () { id = 0x701, name = "Access Door" },
			new idsMap () { id = 0x702, name = "Garage Door" },
			new idsMap () { id = 0x703, name = "Emergency Exit Door" },
			new idsMap () { id = 0x704, name = "Access Lock" },
			new idsMap () { id = 0x705, name = "Elevator" },
			new idsMap () { id = 0x706, name = "Window" },
			new idsMap () { id = 0x707, name = "Entrance Gate" },
			new idsMap () { id = 0x708, name = "Door Lock" },
			new idsMap () { id = 0x709, name = "Locker" },
			new idsMap () { id = 0x740, name = "Generic Motorized Device" },
			new idsMap () { id = 0x741, name = "Motorized Gate" },
			new idsMap () { id = 0x742, name = "Awning" },
			new idsMap () { id = 0x743, name = "Blinds or Shades" },
			new idsMap () { id = 0x744, name = "Curtains" },
			new idsMap () { id = 0x745, name = "Screen" },
			new idsMap () { id = 0x780, name = "Generic Power Device" },
			new idsMap () { id = 0x781, name = "Power Outlet" },
			new idsMap () { id = 0x782, name = "Power Strip" },
			new idsMap () { id = 0x783, name = "Plug" },
			new idsMap () { id = 0x784, name = "Power Supply" },
			new idsMap () { id = 0x785, name = "LED Driver" },
			new idsMap () { id = 0x786, name = "Fluorescent Lamp Gear" },
			new idsMap () { id = 0x787, name = "HID Lamp Gear" },
			new idsMap () { id = 0x788, name = "Charge Case" },
			new idsMap () { id = 0x789, name = "Power Bank" },
			new idsMap () { id = 0x7C0, name = "Generic Light Source" },
			new idsMap () { id = 0x7C1, name = "Incandescent Light Bulb" },
			new idsMap () { id = 0x7C2, name = "LED Lamp" },
			new idsMap () { id = 0x7C3, name = "HID Lamp" },
			new idsMap () { id = 0x7C4, name = "Fluorescent Lamp" },
			new idsMap () { id = 0x7C5, name = "LED Array" },
			new idsMap () { id = 0x7C6, name = "Multi-Color LED Array" },
			new idsMap () { id = 0x7C7, name = "Low voltage halogen" },
			new idsMap () { id = 0x7C8, name = "Organic light emitting diode (OLED)" },
			new idsMap () { id = 0x800, name = "Generic Window Covering" },
			new idsMap () { id = 0x801, name = "Window Shades" },
			new idsMap () { id = 0x802, name = "Window Blinds" },
			new idsMap () { id = 0x803, name = "Window Awning" },
			new idsMap () { id = 0x804, name = "Window Curtain" },
			new idsMap () { id = 0x805, name = "Exterior Shutter" },
			new idsMap () { id = 0x806, name = "Exterior Screen" },
			new idsMap () { id = 0x840, name = "Generic Audio Sink" },
			new idsMap () { id = 0x841, name = "Standalone Speaker" },
			new idsMap () { id = 0x842, name = "Soundbar" },
			new idsMap () { id = 0x843, name = "Bookshelf Speaker" },
			new idsMap () { id = 0x844, name = "Standmounted Speaker" },
			new idsMap () { id = 0x845, name = "Speakerphone" },
			new idsMap () { id = 0x880, name = "Generic Audio Source" },
			new idsMap () { id = 0x881, name = "Microphone" },
			new idsMap () { id = 0x882, name = "Alarm" },
			new idsMap () { id = 0x883, name = "Bell" },
			new idsMap () { id = 0x884, name = "Horn" },
			new idsMap () { id = 0x885, name = "Broadcasting Device" },
			new idsMap () { id = 0x886, name = "Service Desk" },
			new idsMap () { id = 0x887, name = "Kiosk" },
			new idsMap () { id = 0x888, name = "Broadcasting Room" },
			new idsMap () { id = 0x889, name = "Auditorium" },
			new idsMap () { id = 0x8C0, name = "Generic Motorized Vehicle" },
			new idsMap () { id = 0x8C1, name = "Car" },
			new idsMap () { id = 0x8C2, name = "Large Goods Vehicle" },
			new idsMap () { id = 0x8C3, name = "2-Wheeled Vehicle" },
			new idsMap () { id = 0x8C4, name = "Motorbike" },
			new idsMap () { id = 0x8C5, name = "Scooter" },
			new idsMap () { id = 0x8C6, name = "Moped" },
			new idsMap () { id = 0x8C7, name = "3-Wheeled Vehicle" },
			new idsMap () { id = 0x8C8, name = "Light Vehicle" },
			new idsMap () { id = 0x8C9, name = "Quad Bike" },
			new idsMap () { id = 0x8CA, name = "Minibus" },
			new idsMap () { id = 0x8CB, name = "Bus" },
			new idsMap () { id = 0x8CC, name = "Trolley" },
			new idsMap () { id = 0x8CD, name = "Agricultural Vehicle" },
			new idsMap () { id = 0x8CE, name = "Camper / Caravan" },
			new idsMap () { id = 0x8CF, name = "Recreational Vehicle / Motor Home" },
			new idsMap () { id = 0x900, name = "Generic Domestic Appliance" },
			new idsMap () { id = 0x901, name = "Refrigerator" },
			new idsMap () { id = 0x902, name = "Freezer" },
			new idsMap () { id = 0x903, name = "Oven" },
			new idsMap () { id = 0x904, name = "Microwave" },
			new idsMap () { id = 0x905, name = "Toaster" },
			new idsMap () { id = 0x906, name = "Washing Machine" },
			new idsMap () { id = 0x907, name = "Dryer" },
			new idsMap () { id = 0x908, name = "Coffee maker" },
			new idsMap () { id = 0x909, name = "Clothes iron" },
			new idsMap () { id = 0x90A, name = "Curling iron" },
			new idsMap () { id = 0x90B, name = "Hair dryer" },
			new idsMap () { id = 0x90C, name = "Vacuum cleaner" },
			new idsMap () { id = 0x90D, name = "Robotic vacuum cleaner" },
			new idsMap () { id = 0x90E, name = "Rice cooker" },
			new idsMap () { id = 0x90F, name = "Clothes steamer" },
			new idsMap () { id = 0x940, name = "Generic Wearable Audio Device" },
			new idsMap () { id = 0x941, name = "Earbud" },
			new idsMap () { id = 0x942, name = "Headset" },
			new idsMap () { id = 0x943, name = "Headphones" },
			new idsMap () { id = 0x944, name = "Neck Band" },
			new idsMap () { id = 0x980, name = "Generic Aircraft" },
			new idsMap () { id = 0x981, name = "Light Aircraft" },
			new idsMap () { id = 0x982, name = "Microlight" },
			new idsMap () { id = 0x983, name = "Paraglider" },
			new idsMap () { id = 0x984, name = "Large Passenger Aircraft" },
			new idsMap () { id = 0x9C0, name = "Generic AV Equipment" },
			new idsMap () { id = 0x9C1, name = "Amplifier" },
			new idsMap () { id = 0x9C2, name = "Receiver" },
			new idsMap () { id = 0x9C3, name = "Radio" },
			new idsMap () { id = 0x9C4, name = "Tuner" },
			new idsMap () { id = 0x9C5, name = "Turntable" },
			new idsMap () { id = 0x9C6, name = "CD Player" },
			new idsMap () { id = 0x9C7, name = "DVD Player" },
			new idsMap () { id = 0x9C8, name = "Bluray Player" },
			new idsMap () { id = 0x9C9, name = "Optical Disc Player" },
			new idsMap () { id = 0x9CA, name = "Set-Top Box" },
			new idsMap () { id = 0xA00, name = "Generic Display Equipment" },
			new idsMap () { id = 0xA01, name = "Television" },
			new idsMap () { id = 0xA02, name = "Monitor" },
			new idsMap () { id = 0xA03, name = "Projector" },
			new idsMap () { id = 0xA40, name = "Generic Hearing aid" },
			new idsMap () { id = 0xA41, name = "In-ear hearing aid" },
			new idsMap () { id = 0xA42, name = "Behind-ear hearing aid" },
			new idsMap () { id = 0xA43, name = "Cochlear Implant" },
			new idsMap () { id = 0xA80, name = "Generic Gaming" },
			new idsMap () { id = 0xA81, name = "Home Video Game Console" },
			new idsMap () { id = 0xA82, name = "Portable handheld console" },
			new idsMap () { id = 0xAC0, name = "Generic Signage" },
			new idsMap () { id = 0xAC1, name = "Digital Signage" },
			new idsMap () { id = 0xAC2, name = "Electronic Label" },
			new idsMap () { id = 0xC40, name = "Generic Pulse Oximeter" },
			new idsMap () { id = 0xC41, name = "Fingertip Pulse Oximeter" },
			new idsMap () { id = 0xC42, name = "Wrist Worn Pulse Oximeter" },
			new idsMap () { id = 0xC80, name = "Generic Weight Scale" },
			new idsMap () { id = 0xCC0, name = "Generic Personal Mobility Device" },
			new idsMap () { id = 0xCC1, name = "Powered Wheelchair" },
			new idsMap () { id = 0xCC2, name = "Mobility Scooter" },
			new idsMap () { id = 0xD00, name = "Generic Continuous Glucose Monitor" },
			new idsMap () { id = 0xD40, name = "Generic Insulin Pump" },
			new idsMap () { id = 0xD41, name = "Insulin Pump, durable pump" },
			new idsMap () { id = 0xD44, name = "Insulin Pump, patch pump" },
			new idsMap () { id = 0xD48, name = "Insulin Pen" },
			new idsMap () { id = 0xD80, name = "Generic Medication Delivery" },
			new idsMap () { id = 0x1440, name = "Generic Outdoor Sports Activity" },
			new idsMap () { id = 0x1441, name = "Location Display" },
			new idsMap () { id = 0x1442, name = "Location and Navigation Display" },
			new idsMap () { id = 0x1443, name = "Location Pod" },
			new idsMap () { id = 0x1444, name = "Location and Navigation Pod" }
		};
		/// <summary>
		/// Keyed by service identifiers parsed from hex text in getCategoryByService. Several ids
		/// map to the same name, so the returned text does not show which id matched. Row 0 has id
		/// 0, so a service token that parses to zero matches it and returns Unknown at once.
		/// </summary>
		private static idsMap[] ServiceMap = {
			new idsMap () { id = 0x0000, name = "Unknown" },
			new idsMap () { id = 0x180D, name = "Heart Rate Sensor" },
			new idsMap () { id = 0x1816, name = "Cycling" },
			new idsMap () { id = 0x1818, name = "Cycling" },
			new idsMap () { id = 0x1826, name = "Cycling" }
		};
		/// <summary>
		/// Row type for DeviceMap: a match needs both the id and sname, with sname looked for as a
		/// substring of the upper-cased device name.
		/// </summary>
		private struct idnMap {
			public int id;
			/// <summary>
			/// Compared with Contains against the upper-cased device name, so it has to be written
			/// in upper case to ever match. A short value such as AF matches any name that contains
			/// those two letters anywhere.
			/// </summary>
			public string sname;
			/// <summary>
			/// Returned on a match. Several rows share the same name, so callers learn only the
			/// category text, not which sname matched.
			/// </summary>
			public string name;
		}
		/// <summary>
		/// Five rows share id 0xFFF0 and differ only in sname, so for that id the device name alone
		/// picks the row, and the first row whose sname appears in the name wins. Row 0 matches
		/// only a token that parses to zero together with a name containing NULL; otherwise it
		/// serves as the fallback.
		/// </summary>
		private static idnMap[] DeviceMap = {
			new idnMap () { id = 0x0000, sname = "NULL", name = "Unknown" },
			new idnMap () { id = 0xFFF0, sname = "AF", name = "Cycling" },
			new idnMap () { id = 0xFFF0, sname = "EW-TM", name = "Cycling" },
			new idnMap () { id = 0xFFF0, sname = "EW-EP", name = "Cycling" },
			new idnMap () { id = 0xFFF0, sname = "EW-BK", name = "Cycling" },
			new idnMap () { id = 0xFFF0, sname = "EW-ST", name = "Cycling" }
		};

		/// <summary>
		/// Returns the coarse category for a 16-bit appearance value. Only the category bits are
		/// used, so every subcategory of one category gives the same text.
		/// </summary>
		public static string getCategory(ushort appearance)
		{
			// Drops the low six subcategory bits. Example: 0x0341 >> 6 = 0x0D, which maps to Heart
			// Rate Sensor, and 0x0C80 >> 6 = 0x32, which maps to Weight Scale. A ushort shifted
			// right by six is at most 0x3FF, so the key is never negative.
			int key = appearance >> 6;
			// Linear scan in which the first row with an equal id wins.
			foreach(idsMap idm in CategoryMap) {
				if (key == idm.id) {
					return idm.name;
				}
			}
			// Reached for keys with no row, for example 0xFFFF >> 6 = 0x3FF, and gives the Unknown
			// text from row 0.
			return CategoryMap[0].name;
		}

		/// <summary>
		/// Returns the specific name for an appearance value by an exact match on all sixteen bits,
		/// without splitting category and subcategory.
		/// </summary>
		public static string getGenericCategory(ushort appearance)
		{
			// Because the match is exact, a subcategory missing from the table does not fall back
			// to its category's generic row. For example, 0x0342 finds no row and returns Generic
			// Unknown, not Generic Heart Rate Sensor.
			foreach(idsMap idm in GenericCategoryMap) {
				// appearance is widened from ushort to int for the comparison; every id in the
				// table, up to 0x1444, is within the ushort range.
				if (appearance == idm.id) {
					return idm.name;
				}
			}
			// Row 0 of GenericCategoryMap is the fallback, so 0 and every unlisted value give the
			// same text.
			return GenericCategoryMap[0].name;
		}
		/// <summary>
		/// Maps a comma-separated list of hex service identifiers to a category name. Tokens are
		/// tried in list order, and the first one with a ServiceMap row decides the result, so
		/// later tokens are not looked at. services must not be null, since Split is called on it
		/// directly.
		/// </summary>
		public static string getCategoryByService(string services)
		{
			// Splits on commas only. An empty string yields one empty token, and a trailing comma
			// yields an empty last token; both are skipped below.
			string[] ss = services.Split(',');
			// Holds each token's parsed value at the token's own index; a slot stays 0 when its
			// token is empty or fails to parse.
			int[] rr = new int[ss.Length];
			
			for (int i = 0; i < ss.Length; i++) {
				// Empty tokens are skipped before parsing, since int.Parse throws FormatException
				// on them.
				if (ss[i] != "") {
					try {
						// HexNumber accepts hex digits with optional surrounding whitespace but no
						// 0x prefix. So "180D" and " 180D" (as after a comma and space) both parse
						// to 0x180D, while "0x180D" lands in the catch below.
						rr[i] = int.Parse(ss[i], System.Globalization.NumberStyles.HexNumber);
					} catch (FormatException) {
						// A malformed token is logged to Unity's console and skipped with
						// continue, so one bad entry does not stop the remaining tokens from being
						// tried.
						Debug.Log ("Parse error ==="+ss[i]+ "===");
						continue;
					}
					// Example: services "180F,1816" parses 0x180F, which has no row, then 0x1816,
					// which returns Cycling. A token "0" would instead match row 0 and return
					// Unknown immediately, ending the scan.
					foreach (idsMap idm in ServiceMap) {
						if (rr [i] == idm.id) {
							return (idm.name);
						}
					}
					
				}
			}
			// Reached when no token matched, including an empty list or one whose tokens are all
			// malformed.
			return ServiceMap[0].name;
		}
		/// <summary>
		/// Like getCategoryByService, but a parsed service identifier must also be paired with a
		/// DeviceMap sname found in the device name. Tokens are tried in list order and, for each
		/// token, rows in table order; the first pair that matches returns. services must not be
		/// null. name is only dereferenced after a parsed token equals some row's id, so a null
		/// name fails only at that point.
		/// </summary>
		public static string getCategoryByName(string name, string services)
		{
			// Uses the same split and skip rules as getCategoryByService: empty tokens are passed
			// over, and tokens padded with spaces still parse.
			string[] ss = services.Split(',');
			int[] rr = new int[ss.Length];

			for (int i = 0; i < ss.Length; i++) {
				if (ss[i] != "") {
					try {
						rr[i] = int.Parse(ss[i], System.Globalization.NumberStyles.HexNumber);
					} catch (FormatException) {
						// Malformed tokens are logged and skipped, as in getCategoryByService.
						Debug.Log ("Parse error ==="+ss[i]+ "===");
						continue;
					}
					// Example: name "ew-tm 01" with services "1816,FFF0". 0x1816 has no DeviceMap
					// row. 0xFFF0 first meets the AF row, which is not in "EW-TM 01", then the
					// EW-TM row, which is, and returns Cycling. The same services with the name
					// "Heart" match no row and end at the fallback.
					foreach (idnMap idm in DeviceMap) {
						// The && short-circuits, so the name is upper-cased only for rows whose id
						// already equals the token, and it is upper-cased again for each such row.
						if (rr [i] == idm.id && name.ToUpper().Contains(idm.sname)) {
							return (idm.name);
						}
					}
					
				}
			}
			// Returns Unknown from row 0 when no token and name pair matched.
			return DeviceMap[0].name;
		}
	}
}
