/*
 * Serializable record of one LPR archive database: its file name, whether it is archived, and the
 * UTC date range it covers. ConnectionString is not serialized.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    /// <summary>
    /// Contains information about LPR database archiving.
    /// </summary>
    [DataContract]
    internal class ArchiveInfo
    {
        [IgnoreDataMember]
        public string ConnectionString
        {
            get
            {
                // Fills {0} in the ArchiveManager template with WorkingFolder joined to
                // DatabaseName, so it changes whenever that folder changes.
                return string.Format(ArchiveManager.Instance.ConnectionStringTemplate, Path.Combine(ArchiveManager.Instance.WorkingFolder, DatabaseName));
            }
        }

        [DataMember]
        public string DatabaseName { get; set; }

        [DataMember]
        public bool IsArchived { get; set; }

        [DataMember]
        public DateTime LprEndDateUtc { get; set; }

        [DataMember]
        public DateTime LprStartDateUtc { get; set; }
    }
}
