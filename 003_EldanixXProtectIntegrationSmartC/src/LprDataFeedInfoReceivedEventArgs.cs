/*
 * Event data that passes one received LprDataFeedInfo to subscribers through a property only it
 * can set.
 */
using System;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal class LprDataFeedInfoReceivedEventArgs : EventArgs
    {
        public LprDataFeedInfo FeedInfo { get; private set; }

        public LprDataFeedInfoReceivedEventArgs(LprDataFeedInfo feedInfo)
        {
            FeedInfo = feedInfo;
        }
    }
}
