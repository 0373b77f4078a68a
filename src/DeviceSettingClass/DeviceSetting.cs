using System;

namespace DeviceSettingClass
{
	/// <summary>
	/// One phone from devices.xml. A device that was never tried or synced holds DateTime.MaxValue.
	/// </summary>
	class DeviceSetting
	{
		public string name;
		public string personalAbbrevFileName;
		public string IPAddress;
		public DateTime lastAttempt = DateTime.MaxValue;
		public DateTime lastSync = DateTime.MaxValue;

		public DeviceSetting( string name, string abbrev, string ipAddress )
		{
			this.name = name;
			this.personalAbbrevFileName = abbrev;
			this.IPAddress = ipAddress;
		}
	}
}
