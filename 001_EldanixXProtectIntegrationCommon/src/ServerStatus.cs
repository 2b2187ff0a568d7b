/*
 * Server state pushed to subscribed clients through IClientCallback.Status.
 */
using System;

namespace Eldanix.XProtectIntegration.Common
{
    public class ServerStatus
    {
        public bool IsImporting { get; set; }
        public long DiskFreeSpace { get; set; }
        public DateTime ServerTimeUtc { get; set; }
    }
}
