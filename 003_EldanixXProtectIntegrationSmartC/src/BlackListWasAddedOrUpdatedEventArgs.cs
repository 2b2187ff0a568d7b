/*
 * Carries the black-list entry that the server reported as added or changed, as FeedReceiver hands
 * it to its subscribers.
 */
using System;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal class BlackListWasAddedOrUpdatedEventArgs : EventArgs
    {
        public BlackListItemInfo BlackListItemInfo { get; private set; }

        public BlackListWasAddedOrUpdatedEventArgs(BlackListItemInfo blackListItemInfo)
        {
            BlackListItemInfo = blackListItemInfo;
        }
    }
}
