using System;

namespace lorneDex.DataSync
{
    /// <summary>
    /// Table name and change time from the online service.
    /// </summary>
    class OnlineChangeClass
    {
        public string table { get; set; }
        public DateTime timestamp { get; set; }
    }
}
