/*
 * Loads and saves one driver instance's settings as XML, in a file named by instance number inside
 * a folder named by the driver GUID under common application data. Loading runs in the
 * constructor, so Settings is set before use; callers edit Settings in place, then call Save.
 */
using System;
using EvvoMex.Utilities;

namespace EvvoMex.AlveTroLE
{
	public class InstancedSettings
	{
		private readonly int instanceID;
		private readonly Guid driverGuid;

		internal InstancedSettings(int InstanceID, Guid DriverGuid)
		{
			instanceID = InstanceID;
			driverGuid = DriverGuid;

			Load();
		}

		internal void Load()
		{
			string driverDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Jalrobex\\PyxisData\\" + driverGuid + "\\";
			string fileName = "Instance-" + instanceID + ".xml";

			SettingsData newData = null;			
			// Any read or parse failure is swallowed, so a bad file yields defaults.
			try
			{
				newData = FileSerializer.DeSerializeObjectFromFile<SettingsData>(driverDataFolder + fileName);
			}
			catch
			{
				// failure occurs with invalid data file exists for this instance. DO NOTHING
			}
			if (newData is null)
			{
				Settings = new SettingsData();
			}
			else
			{
				Settings = newData;
			}
			
		}

		internal SettingsData Settings { get; private set; }

		internal void Save()
		{
			string driverDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Jalrobex\\PyxisData\\" + driverGuid + "\\";
			string fileName = "Instance-" + instanceID + ".xml";
			FileSerializer.SerializeObject<SettingsData>(Settings, driverDataFolder + fileName);
		}
	}
}
