/*
 * Event argument carrying one ServerStatus, set in the constructor and read-only afterwards.
 */
using System;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    class StatusReceivedEventArgs : EventArgs
    {
        public ServerStatus Status { get; private set; }

        public StatusReceivedEventArgs(ServerStatus status)
        {
            Status = status;
        }
    }
}
