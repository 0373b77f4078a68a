/*
 * Lists the names of tables whose data changed.
 */
using System.Collections.Generic;

namespace lorneDex.DataSync
{
    public class DataChangedClass
    {
        public List<string> tables { get; set; }
    }
}
