/*
 * Makes Newtonsoft.Json skip the record bookkeeping members when serializing, so the output keeps
 * RECID and the data fields but drops the sync state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;

namespace lorneDex.DataSync
{
    public class IgnorableSerializerContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// These are matched by name alone, so any member with one of these names is dropped on any
        /// type, including the public newRecord field.
        /// </summary>
        protected readonly List<string> Ignores = new List<string>() {
            "EDITCOUNT",
            "onlineId",
            "deleted",
            "remoteDeleted",
            "addRecordId",
            "onlineIdRequested",
            "createDate",
            "timestamp",
            "newRecord",
        };

        public bool IsIgnored(Type type, string propertyName)
        {
            // ignore all for debugging ignores
            if (Ignores.Count == 0)
                return true;
            return Ignores.Contains(propertyName);
        }

        protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(System.Reflection.MemberInfo member,
                       Newtonsoft.Json.MemberSerialization memberSerialization)
        {
            Newtonsoft.Json.Serialization.JsonProperty property = base.CreateProperty(member, memberSerialization);
            if (IsIgnored(property.DeclaringType, property.PropertyName) || IsIgnored(property.DeclaringType.BaseType, property.PropertyName))
            {
                // The property stays in the contract and can still be filled during
                // deserialization; only writing it out is suppressed.
                property.ShouldSerialize = instance =>
                {
                    return false;
                };
            }
            return property;
        }
    }
}
