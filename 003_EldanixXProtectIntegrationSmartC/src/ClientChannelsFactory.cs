/*
 * Hands out WCF client channels for two HTTP services, one for data retrieval and one for the
 * black list, each built from an address string stored at construction. Each service has its own
 * cached ChannelFactory. It is created on first use with the shared binding and a WebHttpBehavior,
 * and later channels reuse it while it is still Created or Opened. Disposal closes whichever
 * factories are open and drops both references.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    internal class ClientChannelsFactory : DisposableBase
    {
        private readonly string dataRetrieveServiceAddress;
        private readonly string blackListServiceAddress;

        /// <summary>
        /// Null until the first CreateDataRetrieveServiceChannel call. A new factory replaces it
        /// once it leaves the Created or Opened state.
        /// </summary>
        private ChannelFactory<IDataRetrieveService> channelFactory;
        private ChannelFactory<IBlackListService> blackListChannelFactory;

        public ClientChannelsFactory(string dataRetrieveServiceAddress, string blackListServiceAddress)
        {
            this.dataRetrieveServiceAddress = dataRetrieveServiceAddress;
            this.blackListServiceAddress = blackListServiceAddress;
        }

        public IBlackListService CreateBlackListServiceChannel()
        {
            // The address is parsed on every call, even when the cached factory is reused, so a
            // malformed or null address throws here each time.
            var uri = new Uri(blackListServiceAddress);

            // A factory that is Faulted, Closing or Closed can no longer create channels. Any
            // state other than Created or Opened therefore builds a fresh factory, which simply
            // overwrites the old reference.
            if (blackListChannelFactory == null
                || (blackListChannelFactory.State != CommunicationState.Created
                    && blackListChannelFactory.State != CommunicationState.Opened))
            {
                blackListChannelFactory = new ChannelFactory<IBlackListService>(
                    BindingFactory.CreateBinding(),
                    new EndpointAddress(uri));

                // WebHttpBehavior makes the endpoint send plain HTTP requests instead of SOAP
                // messages.
                blackListChannelFactory.Endpoint.Behaviors.Add(new WebHttpBehavior());
            }

            return blackListChannelFactory.CreateChannel();
        }

        public IDataRetrieveService CreateDataRetrieveServiceChannel()
        {
            var uri = new Uri(dataRetrieveServiceAddress);

            if (channelFactory == null
                || (channelFactory.State != CommunicationState.Created
                    && channelFactory.State != CommunicationState.Opened))
            {
                channelFactory = new ChannelFactory<IDataRetrieveService>(
                    BindingFactory.CreateBinding(),
                    new EndpointAddress(uri));

                channelFactory.Endpoint.Behaviors.Add(new WebHttpBehavior());
            }

            return channelFactory.CreateChannel();
        }

        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            // Only an Opened factory is closed. One still in the Created state is dropped without
            // calling Close.
            if (blackListChannelFactory?.State == CommunicationState.Opened)
            {
                blackListChannelFactory.Close();
            }
            blackListChannelFactory = null;

            if (channelFactory == null) return;

            if (channelFactory.State == CommunicationState.Opened)
            {
                channelFactory.Close();
            }

            channelFactory = null;
        }
    }
}
