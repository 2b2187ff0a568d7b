/*
 * Lets clients register for pushed notices: after SubscribeClient, the service calls back through
 * IClientCallback with watch-list changes and server status until UnSubscribeClient. Every call is
 * one-way, so neither side waits for a reply.
 */
using System.ServiceModel;

namespace Eldanix.XProtectIntegration.Common
{
    public interface IClientCallback
    {
        [OperationContract(IsOneWay = true)]
        void BlackListAddedOrUpdated(BlackListItemInfo blackListItemInfo);

        [OperationContract(IsOneWay = true)]
        void BlackListRemoved(int id);

        [OperationContract(IsOneWay = true)]
        void Status(ServerStatus status);
    }

    /// <summary>
    /// A callback contract needs a duplex-capable binding.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IClientCallback))]
    public interface IClientNotificationService
    {
        [OperationContract(IsOneWay = true)]
        void SubscribeClient();

        [OperationContract(IsOneWay = true)]
        void UnSubscribeClient();
    }
}
