/*
 * Manages the watch list over HTTP by adding and updating entries from query-string fields and by
 * deleting and fetching them by id. Add and Update return the resulting item.
 * GetBlackListMasterData, ExportMasterData and ImportMasterData handle a separate master-data set,
 * and the last two move it as raw streams.
 */
using System;
using System.Data.Sql;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Eldanix.XProtectIntegration.Common
{
    [ServiceContract]
    public interface IBlackListService
    {
        /// <summary>
        /// Every parameter is bound from the query string by name. WCF converts the text to int,
        /// DateTime or bool, and a value it cannot convert fails the request before the method
        /// runs. The '?' after /Add/ starts the query, so the path is just /Add/.
        /// </summary>
        [WebInvoke(Method = "PUT",
            UriTemplate = "/Add/?" +
                        "lpr={lpr}&" +
                        "siteId={siteId}&" +
                        "levelId={levelId}&" +
                        "plateStatusId={plateStatusId}&" +
                        "vehicleMakeId={vehicleMakeId}&" +
                        "modelId={modelId}&" +
                        "vehicleColorId={vehicleColorId}&" +
                        "features={features}&" +
                        "crimeTime={crimeTime}&" +
                        "generateAlarm={generateAlarm}")]
        [OperationContract]
        BlackListItemInfo InserBlackListLpr(
            string lpr,
            int siteId,
            int levelId,
            int plateStatusId,
            int vehicleMakeId,
            int modelId,
            int vehicleColorId,
            string features,
            DateTime crimeTime,
            bool generateAlarm);

        /// <summary>
        /// Takes the same fields as the add call plus blackListId, which picks the entry. A query
        /// value left out is passed as the type's default, for example 0 for an int.
        /// </summary>
        [OperationContract]
        [WebInvoke(Method = "PUT",
             UriTemplate = "/Update/?" +
                        "blackListId={blackListId}&" +
                          "lpr={lpr}&" +
                        "siteId={siteId}&" +
                        "levelId={levelId}&" +
                        "plateStatusId={plateStatusId}&" +
                        "vehicleMakeId={vehicleMakeId}&" +
                        "modelId={modelId}&" +
                        "vehicleColorId={vehicleColorId}&" +
                        "features={features}&" +
                        "crimeTime={crimeTime}&" +
                        "generateAlarm={generateAlarm}")]
        BlackListItemInfo UpdateBlackListLpr(
            int blackListId,
            string lpr,
            int siteId,
            int levelId,
            int plateStatusId,
            int vehicleMakeId,
            int modelId,
            int vehicleColorId,
            string features,
            DateTime crimeTime,
            bool generateAlarm);
        
        /// <summary>
        /// Only the HTTP DELETE verb reaches this operation, with the id taken from the query
        /// string.
        /// </summary>
        [WebInvoke(Method = "DELETE", UriTemplate = "/Delete/?blackListId={blackListId}")]
        [OperationContract]
        void DeleteBlackListLpr(int blackListId);

        [OperationContract]
        [WebGet(UriTemplate = "/Get")]
        BlackListItemInfo[] GetAllBlackListLprs();

        [WebGet(UriTemplate = "/GetById/?id={id}")]
        [OperationContract]
        BlackListItemInfo GetBlackListLprById(int id);
     
        [WebGet(UriTemplate = "/GetMasterData")]
        [OperationContract]
        BlackListMasterData GetBlackListMasterData();
     
        /// <summary>
        /// A Stream return type makes WCF write the bytes as the raw response body without
        /// serializing them.
        /// </summary>
        [WebGet(UriTemplate = "/ExportMasterData")]
        [OperationContract]
        System.IO.Stream ExportMasterData();

        /// <summary>
        /// With a lone Stream parameter, WCF hands the unparsed POST body straight to the method.
        /// It arrives as a forward stream, so it can be read only once.
        /// </summary>
        [WebInvoke(Method = "POST", UriTemplate = "/ImportMasterData")]
        [OperationContract]
        void ImportMasterData(System.IO.Stream excelFileStream);
    }
}
