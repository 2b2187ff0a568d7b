/*
 * Carries the id of a black-list entry that the server reported as removed.
 */
using System;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal class BlackListRemovedEventArgs : EventArgs
    {
        public int BlackListId { get; private set; }

        public BlackListRemovedEventArgs(int blackListId)
        {
            BlackListId = blackListId;
        }
    }
}
