/*
 * Builds the WCF bindings and endpoint address that the components share: a streamed web HTTP
 * binding for requests, and an unsecured duplex HTTP binding for notification callbacks whose
 * channels may sit idle for days.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Eldanix.XProtectIntegration.Common
{
    public static class BindingFactory
    {
        /// <summary>
        /// Five days is both the receive timeout and the reliable-session inactivity limit, so an
        /// idle notification channel lasts that long; open, close and send are held to thirty
        /// seconds.
        /// </summary>
        static readonly TimeSpan notificationInactiveTimeout = TimeSpan.FromDays(5);
        static readonly TimeSpan notificationTimeout = TimeSpan.FromSeconds(30);

        public static WebHttpBinding CreateBinding()
        {
            // Streamed transfer with limits at int.MaxValue lets large bodies pass without
            // buffering whole messages.
            var result = new WebHttpBinding
            {
                TransferMode = TransferMode.Streamed,
                MaxBufferSize = int.MaxValue,
                MaxReceivedMessageSize = int.MaxValue,
                MaxBufferPoolSize = int.MaxValue,
                SendTimeout = TimeSpan.FromMinutes(2),
                ReceiveTimeout = TimeSpan.FromMinutes(2)
            };
            return result;
        }

        public static WSDualHttpBinding CreateNotificationBinding()
        {
            var result = new WSDualHttpBinding(WSDualHttpSecurityMode.None)
            {
                OpenTimeout = notificationTimeout,
                CloseTimeout = notificationTimeout,
                ReceiveTimeout = notificationInactiveTimeout,
                SendTimeout = notificationTimeout,
                ReliableSession = { InactivityTimeout = notificationInactiveTimeout }
            };
            return result;
        }

        public static EndpointAddress CreateNotificationEndpoint(Uri uri)
        {
            return new EndpointAddress(uri, EndpointIdentity.CreateDnsIdentity("EldanixNotifications"), new AddressHeader[0]);
        }
    }
}
