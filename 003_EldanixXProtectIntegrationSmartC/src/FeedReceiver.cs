/*
 * Holds a duplex WCF channel to the notification service. The constructor subscribes at once, the
 * service's calls arrive as callbacks on this object and are raised as events, and disposing
 * unsubscribes and closes the factory. The callback behaviour allows concurrent calls and uses no
 * synchronization context, so handlers run off the UI thread and may overlap.
 */
using System;
using System.ServiceModel;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    /// <summary>
    ///     Subscribes to the server's notifications and raises them as events; the server calls
    ///     back at the callback address. Disposing it unsubscribes.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    internal class FeedReceiver : DisposableBase, IClientCallback
    {
        private readonly DuplexChannelFactory<IClientNotificationService> channelFactory;
        private readonly IClientNotificationService channel;

        public FeedReceiver(Uri notificationServiceAddress, Uri callbackAddress)
        {
            var binding = BindingFactory.CreateNotificationBinding();
            // The service calls back at this address; ObjectsFactory gives each receiver its own.
            binding.ClientBaseAddress = callbackAddress;

            // InstanceContext(this) makes this object the target of the service's callbacks.
            channelFactory = new DuplexChannelFactory<IClientNotificationService>(
                new InstanceContext(this),
                binding,
                BindingFactory.CreateNotificationEndpoint(notificationServiceAddress));

            channel = channelFactory.CreateChannel();
            // Subscribing here means callbacks may arrive before any handler is attached; the null
            // checks below drop those.
            channel.SubscribeClient();
        }

        public event EventHandler<BlackListWasAddedOrUpdatedEventArgs> BlackListWasAddedOrUpdated;
        public event EventHandler<BlackListRemovedEventArgs> BlackListWasRemoved;
        public event EventHandler<StatusReceivedEventArgs> StatusReceived;

        public void BlackListAddedOrUpdated(BlackListItemInfo blackListItemInfo)
        {
            // The delegate is copied first, so a handler removed on another thread between the
            // check and the call can't lead to a call on null.
            var handler = BlackListWasAddedOrUpdated;
            if (handler != null) handler(this, new BlackListWasAddedOrUpdatedEventArgs(blackListItemInfo));
        }

        public void BlackListRemoved(int id)
        {
            var handler = BlackListWasRemoved;
            if (handler != null) handler(this, new BlackListRemovedEventArgs(id));
        }

        public void Status(ServerStatus status)
        {
            var handler = StatusReceived;
            if (handler != null) handler(this, new StatusReceivedEventArgs(status));
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            // Unsubscribing has to come before Close, which ends the channel; if the service is
            // gone or slow, Abort tears the factory down without waiting and dispose doesn't
            // throw.
            try
            {
                channel.UnSubscribeClient();
                channelFactory.Close();
            }
            catch (CommunicationException)
            {
                channelFactory.Abort();
            }
            catch (TimeoutException)
            {
                channelFactory.Abort();
            }
        }
    }
}
