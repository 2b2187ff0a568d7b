/*
 * Reads stored plate data over HTTP GET: feed items by id, frame and image bytes as raw streams
 * from a database named in the query, and a filtered search.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Eldanix.XProtectIntegration.Common
{
    [ServiceContract]
    public interface IDataRetrieveService
    {
        [OperationContract]
        [WebGet(UriTemplate = "/LprFeed/?lprFeedId={lprFeedId}")]
        LprDataFeedInfo[] GetLprFeedItems(int lprFeedId);

        /// <summary>
        /// Returning a Stream sends the bytes unserialized as the response body.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/GetFrameData/?lprFeedId={lprFeedId}&databaseName={databaseName}")]
        Stream GetFrameData(int lprFeedId, string databaseName);

        [OperationContract]
        [WebGet(UriTemplate = "/GetImageData/?lprFeedId={lprFeedId}&databaseName={databaseName}")]
        Stream GetImageData(int lprFeedId, string databaseName);

        /// <summary>
        /// All six values come from the query string. Both DateTime values must parse there, or the
        /// request fails before the method runs, and offset and count are passed through as plain
        /// ints.
        /// </summary>
        [OperationContract]
        [WebGet(UriTemplate = "/SearchLprs/?" +
            "searchText={searchText}&" +
            "startDateUtc={startDateUtc}&" +
            "endDateUtc={endDateUtc}&" +
            "cameraId={cameraId}&" +
            "offset={offset}&" +
            "count={count}")]
         LprDataFeedInfo[] SearchLprs(string searchText, 
             DateTime startDateUtc, 
             DateTime endDateUtc, 
             string cameraId, 
             int offset,
             int count);
    }
}
