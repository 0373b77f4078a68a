/*
 * Holds a user's permission switches and default user, with the clients that user may see listed
 * as bare RECID wrappers.
 */
using System;
using System.Collections.Generic;

namespace lorneDex.DataModel
{
    public class RecIdClass
    {
        public Int64 RECID { get; set; }
    }

    public class CustomerSecurityClass
    {
        public int defaultUser { get; set; }
        public bool hideSlips { get; set; }
        public bool setRates { get; set; }
        public bool seeRates { get; set; }
        public bool addEditClients { get; set; }
        public bool canApproveSlips { get; set; }
        /// <summary>
        /// Each entry carries only a client RECID.
        /// </summary>
        public List<RecIdClass> visibleClients { get; set; }
    }
}
