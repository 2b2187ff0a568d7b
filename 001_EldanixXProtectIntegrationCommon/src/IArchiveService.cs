/*
 * Reports archive database usage as an integer percentage over HTTP GET.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Eldanix.XProtectIntegration.Common
{
    [ServiceContract]
    public interface IArchiveService
    {
        [OperationContract]
        [WebGet(UriTemplate = "/Archive/GetDbUsagePercent")]
        int GetDbUsagePercent();

        string[] GetAllArchives();
    }
}
