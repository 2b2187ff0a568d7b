/*
 * Pushes event-server notifications to connected WCF duplex clients and keeps a short history of
 * recent plate reads. Clients register their callback channel with SubscribeClient and drop it
 * with UnSubscribeClient. Each notification method goes through NotifySubscribers, which copies
 * the channel list and calls every callback in parallel on a background task, removing any channel
 * whose call throws. A timer sends a status message every 12 seconds, carrying the import flag set
 * by OnImportMasterDataStateChanged. OnNewLpr stores each read in a shared static queue capped at
 * 50 items and raises an alarm for blacklisted plates whose entry asks for one.
 */
namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading.Tasks;
    using System.Timers;
    using VideoOS.Platform;
    using VideoOS.Platform.Data;
    using Eldanix.XProtectIntegration.Common;

    /// <summary>
    /// Single instance mode means one service object serves every client, so the channel list and
    /// import flag are shared across all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class NotificationService : DisposableBase, IClientNotificationService
    {
        /// <summary>
        /// Cap for LastLprsQueue; EnqueueLpr drops one old item after any add that pushes the count
        /// past it.
        /// </summary>
        private const int MaxQueueItems = 50;
        private static readonly IEldanixLogger Logger;
        private readonly SynchronizedCollection<IClientCallback> CallbackChannels;
        private readonly Timer aliveTimer;
        private bool isImportMasterDataInProgress = false;

        /// <summary>
        /// Static, so every instance shares it; readers see up to the last 50 reads, oldest first.
        /// </summary>
        public static ConcurrentQueue<LprDataFeedInfo> LastLprsQueue { get; private set; }

        static NotificationService()
        {
            Logger = EldanixLogger.GetLogger(typeof(NotificationService));
            LastLprsQueue = new ConcurrentQueue<LprDataFeedInfo>();
        }

        public NotificationService()
        {
            this.CallbackChannels = new SynchronizedCollection<IClientCallback>();

            this.aliveTimer = new Timer(TimeSpan.FromSeconds(12).TotalMilliseconds);
            this.aliveTimer.Elapsed += this.AliveTimerElapsed;
            this.aliveTimer.Start();
        }

        public async Task OnBlackListAddedOrUpdated(BlackListItemInfo blackListItemInfo)
        {
            await this.NotifySubscribers(channel => channel.BlackListAddedOrUpdated(blackListItemInfo));
        }

        public async Task OnBlackListRemoved(int blackListId)
        {
            await this.NotifySubscribers(channel => channel.BlackListRemoved(blackListId));
        }

        public async Task OnImportMasterDataStateChanged(bool isImporting)
        {
            // The stored flag goes into every later status message, including the timer ones;
            // calling OnStatus here pushes the change at once.
            this.isImportMasterDataInProgress = isImporting;

            await this.OnStatus();
        }

        public async Task OnNewLpr(LprDataFeedInfo feedItem)
        {
            if (feedItem != null)
            {
                this.EnqueueLpr(feedItem);

                // An alarm needs both conditions: the read is on the blacklist and its blacklist
                // entry has alarm generation turned on.
                if (feedItem.IsInBlackList && feedItem.BlackListProperties.GenerateAlarm)
                {
                    // The continuation catches a fault from RaiseAlarm and logs its base
                    // exception, so a missing camera does not make OnNewLpr throw.
                    await this.RaiseAlarm(feedItem).ContinueWith(result =>
                            {
                                if (result.Status == TaskStatus.Faulted && result.Exception != null)
                                {
                                    Logger.LogError(result.Exception.GetBaseException());
                                }
                            });
                }
            }
        }

        private void EnqueueLpr(LprDataFeedInfo feedItem)
        {
            LastLprsQueue.Enqueue(feedItem);

            // Example: with 50 items queued, adding one makes Count 51, which is over 50, so the
            // oldest is dequeued and 50 remain.
            if (LastLprsQueue.Count > MaxQueueItems)
            {
                LprDataFeedInfo dummyLpr;

                LastLprsQueue.TryDequeue(out dummyLpr);
            }
        }

        public void SubscribeClient()
        {
            // The caller's callback channel is only available inside a WCF operation call.
            var channel = OperationContext.Current.GetCallbackChannel<IClientCallback>();

            // Keeps one entry per channel, so a client that subscribes twice is not notified
            // twice.
            if (!this.CallbackChannels.Contains(channel))
            {
                this.CallbackChannels.Add(channel);
            }
        }

        public void UnSubscribeClient()
        {
            var channel = OperationContext.Current.GetCallbackChannel<IClientCallback>();

            if (this.CallbackChannels.Contains(channel))
            {
                this.CallbackChannels.Remove(channel);
            }
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            this.aliveTimer.Stop();
        }

        private void AliveTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Blocks the timer thread until every subscriber has been sent the status.
            this.OnStatus().Wait();
        }

        private async Task NotifySubscribers(Action<IClientCallback> notifyAction)
        {
            await Task.Run(() =>
                {
                    if (this.CallbackChannels == null)
                    {
                        return;
                    }

                    List<IClientCallback> subscribers;
                    // The list is copied under its SyncRoot lock, so callbacks run over a fixed
                    // set while clients subscribe or leave.
                    lock (this.CallbackChannels.SyncRoot)
                    {
                        subscribers = this.CallbackChannels.ToList();
                    }

                    Action<IClientCallback> invokeAction =
                        (item) =>
                        {
                            try
                            {
                                notifyAction(item);
                            }
                            catch (Exception ex)
                            {
                                // A client whose callback throws is treated as gone and removed.
                                // The exception is not rethrown, so other clients are still
                                // notified. It is logged only if the channel was still in the
                                // list.
                                if (this.CallbackChannels.Contains(item))
                                {
                                    this.CallbackChannels.Remove(item);
                                    Logger.LogError("Subscriber was removed", ex);
                                }
                            }
                        };

                    // Clients are called in parallel so a slow one does not hold up the rest; the
                    // task ends once all calls return.
                    Parallel.ForEach(subscribers, invokeAction);
                });
        }

        private async Task OnStatus()
        {
            // The status object is built inside the lambda, so each client gets disk space and
            // time read at the moment of its own call.
            await this.NotifySubscribers(channel => channel.Status(new ServerStatus
                {
                    IsImporting = this.isImportMasterDataInProgress,
                    DiskFreeSpace = ServerDiskSpaceWatcher.Instance.DiskSpace,
                    ServerTimeUtc = DateTime.Now.ToUniversalTime()
                }));
        }

        private async Task RaiseAlarm(LprDataFeedInfo lprDataFeedInfo)
        {
            await Task.Run(() =>
                {
                    // These exceptions fault the returned task and are logged by the continuation
                    // in OnNewLpr; a camera ID that is not a GUID makes Guid.Parse throw the same
                    // way.
                    if (string.IsNullOrWhiteSpace(lprDataFeedInfo.MilestoneCameraId))
                    {
                        throw new InvalidOperationException("Cannot raise Alarm for {0}. There is no attached Milestone Camera");
                    }

                    var itemCamera = Configuration.Instance.GetItem(Guid.Parse(lprDataFeedInfo.MilestoneCameraId), Kind.Camera);
                    if (itemCamera == null)
                    {
                        throw new InvalidOperationException("Cannot raise Alarm for {0}. Camera is no longer exist in XProtect");
                    }

                    AlarmsProducer.RaiseLprAlarm(itemCamera, lprDataFeedInfo);
                });
        }
    }
}
