// Stand-in for the Pyxis LE USB device library (Jalrobex.PyxisLE): lists the attached LE rotators.
// No hardware here: one simulated device, or one per serial number in the environment variable
// PYXISLE_DEVICES (comma-separated).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Jalrobex.PyxisLE
{
	public class Rotators
	{
		private const string DevicesVariable = "PYXISLE_DEVICES";
		private const string DefaultSerialNumber = "10001";

		// One simulated device per serial number for the whole process, as a device is one thing
		// whichever list found it.
		private static readonly Dictionary<string, Rotator> devices = new Dictionary<string, Rotator>();

		/// <summary>
		/// The rotators attached now.
		/// </summary>
		public ArrayList RotatorList
		{
			get
			{
				ArrayList list = new ArrayList();
				lock (devices)
				{
					foreach (string serial in AttachedSerialNumbers())
					{
						Rotator r;
						if (!devices.TryGetValue(serial, out r))
						{
							r = new Rotator(serial);
							devices.Add(serial, r);
						}
						list.Add(r);
					}
				}
				return list;
			}
		}

		internal static List<string> AttachedSerialNumbers()
		{
			List<string> serials = new List<string>();
			string listed = Environment.GetEnvironmentVariable(DevicesVariable);
			if (string.IsNullOrWhiteSpace(listed))
			{
				serials.Add(DefaultSerialNumber);
				return serials;
			}
			foreach (string s in listed.Split(','))
			{
				string serial = s.Trim();
				if (serial.Length > 0 && !serials.Contains(serial))
					serials.Add(serial);
			}
			return serials;
		}
	}
}
