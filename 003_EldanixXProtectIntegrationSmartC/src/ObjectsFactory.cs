using System;
using System.Configuration;
using System.Net;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin
{
    /// <summary>
    ///     Builds the plug-in's objects from the Smart Client's settings: the view models, which take
    ///     the factory itself, the service clients, and the rest from the arguments that their
    ///     constructors ask for.
    /// </summary>
    internal class ObjectsFactory
    {
        private readonly string managementServiceAddress;
        private readonly string feedLocalAddress;

        public ObjectsFactory()
        {
            managementServiceAddress = (ConfigurationManager.AppSettings[Constants.ManagementServiceAddressSettingName] ?? Constants.EldanixBaseUriDefault)
                .Replace("+", "localhost");
            feedLocalAddress = (ConfigurationManager.AppSettings[Constants.FeedLocalAddressSettingName] ?? Constants.FeedLocalAddressDefault)
                .Replace("+", Dns.GetHostName());
        }

        public T GetObject<T>(params object[] args)
        {
            if (typeof(T) == typeof(ClientChannelsFactory))
                return (T)(object)new ClientChannelsFactory(managementServiceAddress + "/Data", managementServiceAddress + "/BlackList");

            // Each receiver listens at an address of its own under the one the installer registers.
            if (typeof(T) == typeof(FeedReceiver))
                return (T)(object)new FeedReceiver(
                    new Uri(managementServiceAddress + "/Notifications"),
                    new Uri(string.Format("{0}/{1}", feedLocalAddress, Guid.NewGuid())));

            if (typeof(ViewModelBase).IsAssignableFrom(typeof(T)))
                return (T)Activator.CreateInstance(typeof(T), this);

            return (T)Activator.CreateInstance(typeof(T), args);
        }
    }
}
