/*
 * Describes a device: operating system and version, name, UUID, last-used time and app version,
 * all as strings.
 */
using System;

namespace lorneDex.DataModel
{
    public class DeviceDataClass
    {
        public string OS { get; set; }
        public string OSVer { get; set; }
        public string name { get; set; }
        public string UUID { get; set; }

        public String lastUsed { get; set; }

        public String appVer { get; set; }
    }
}
