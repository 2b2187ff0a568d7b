/*
 * Event data carrying a single flag that reports whether a master data import has started or
 * stopped.
 */
using System;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal class ImportMasterDataStateChangedEventArgs : EventArgs
    {
        public bool IsImporting { get; private set; }

        public ImportMasterDataStateChangedEventArgs(bool isImporting)
        {
            IsImporting = isImporting;
        }
    }
}
