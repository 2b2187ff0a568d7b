/*
 * Accepts a plate read posted as the raw request body to the relative path Add.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Eldanix.XProtectIntegration.Common
{
    [ServiceContract]
    public interface IServerFeedService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Add")]
        void PostLpr(System.IO.Stream lprStream);
    }
}
