/*
 * Serves license-plate recognition records over a web service. Recent feed items come from a
 * snapshot of an in-memory queue, and stored JPEG frames and images are read from an archive
 * database picked by name. Text searches page through the active database first, then through the
 * archives that match the date range. For each database, SearchInSpecificDatabase runs a count
 * query and a paged data query built by BuildSearchQuery. The part of the requested offset that
 * one database does not use up is carried on to the next database.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq.SqlClient;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Text;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{    
    /// <summary>
    /// PerCall gives each request its own instance and Multiple lets requests run at the same time,
    /// so anything shared between calls lives in static members.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Multiple)]
    internal class DataRetrieveService : IDataRetrieveService
    {
        private static readonly IEldanixLogger Logger = EldanixLogger.GetLogger(typeof (DataRetrieveService));

        /// <summary>
        /// Returns only the items after the given id. For a queue holding ids 5, 6 and 7, passing 6
        /// returns just 7, while passing 0 or an id that is not in the queue, such as 9, returns
        /// all three.
        /// </summary>
        public LprDataFeedInfo[] GetLprFeedItems(int lprFeedId)
        {
            try
            {
                var allDataItems = NotificationService.LastLprsQueue.ToArray();

                return lprFeedId < 1 || allDataItems.All(item => item.Id != lprFeedId) 
                    ? allDataItems 
                    : allDataItems.SkipWhile(item => item.Id != lprFeedId).Skip(1).ToArray();
            }
            catch (Exception ex)
            {
                Logger.LogError("Cannot retreive LPR feed items:  " + ex.Message);
                // Errors are logged and returned as an empty array, which the caller sees the same
                // way as "nothing new".
                return new LprDataFeedInfo[0];
            }
        }

        public Stream GetFrameData(int lprFeedId, string databaseName)
        {
            return GetStoredJpeg(lprFeedId, databaseName, lpr => lpr.Frame);
        }

        public Stream GetImageData(int lprFeedId, string databaseName)
        {
            return GetStoredJpeg(lprFeedId, databaseName, lpr => lpr.Image);
        }

        public LprDataFeedInfo[] SearchLprs(string searchText, DateTime startDateUtc, DateTime endDateUtc, string cameraId, int offset, int count)
        {
            // Empty or whitespace text returns nothing without opening any database; a lone "*" is
            // how a caller matches every plate.
            if (string.IsNullOrWhiteSpace(searchText))
            {
                return new LprDataFeedInfo[0];
            }

            try
            {
                // Blocks until the archive manager's removal handle is signalled, before any
                // archive list is read.
                ArchiveManager.Instance.RemovingArchive.WaitOne();

                // "AB*" becomes the LIKE pattern "AB%", and a lone "*" becomes empty, which
                // BuildSearchQuery treats as no plate filter.
                string searchLine = searchText == "*" ? "" : searchText.Replace('*','%');
                var activeArchive = ArchiveManager.Instance.GetActive();
                var archivesToSearch = ArchiveManager.Instance.GetArchivedByDatesDescending(startDateUtc, endDateUtc).ToList();

                using (var mainContext = EldanixServiceBase.CreateAndInitDataContext(activeArchive.ConnectionString))
                {
                    int actualOffset;
                    var foundItems = SearchInSpecificDatabase(mainContext, mainContext, searchLine, startDateUtc, endDateUtc, cameraId, offset, count, out actualOffset);

                    if (foundItems.Count >= count)   // complete the request in active library
                    {
                        return foundItems.ToArray();
                    }

                    // continue searching in archived libraries

                    int subsequentOffset = offset - actualOffset;

                    // Take offset 30 and count 10, with 25 matches in the active database: the
                    // active query returns nothing and uses up 25, leaving 5. The first archive,
                    // with 12 matches, is then queried with OFFSET 5 FETCH 10, returns 7 items and
                    // uses up 5, leaving 0. The next archive is queried with OFFSET 0 FETCH 3.
                    while (foundItems.Count < count && archivesToSearch.Any())
                    {
                        int subsequentCount = count - foundItems.Count;
                        var archiveRecord = archivesToSearch.First();
                        archivesToSearch.Remove(archiveRecord);
                        try
                        {
                            using (var archivedContext = EldanixServiceBase.CreateAndInitDataContext(archiveRecord.ConnectionString))
                            {
                                var archivedItems = SearchInSpecificDatabase(archivedContext, mainContext, searchLine, startDateUtc, endDateUtc, cameraId, subsequentOffset, subsequentCount, out actualOffset);

                                foundItems.AddRange(archivedItems);
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError("Cannot search in archive: " + archiveRecord.DatabaseName, ex);
                            // A failing archive uses up none of the offset, so the next archive is
                            // queried with the same offset.
                            actualOffset = 0;
                        }

                        subsequentOffset -= actualOffset;  // negative offset to skip all already listed items and take first item on the next library
                    }

                    return foundItems.ToArray();
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Search failed", ex);
                // Any failure outside the per-archive catch reaches the client as HTTP 400
                // carrying the exception message.
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.BadRequest);
            }            
        }

        private Stream GetStoredJpeg(int lprFeedId, string databaseName, Func<LprData, System.Data.Linq.Binary> getPicture)
        {
            try
            {
                var archive = ArchiveManager.Instance.GetByName(databaseName);
                using (var context = EldanixServiceBase.CreateAndInitDataContext(archive.ConnectionString))
                {
                    var image = context.LprData.Where(item => item.Id == lprFeedId).Select(item => getPicture(item)).FirstOrDefault();

                    if (image != null)
                    {
                        // The JPEG content type is set only when a picture exists; a missing row,
                        // a null column or any error returns null instead.
                        WebOperationContext.Current.OutgoingResponse.ContentType = "image/jpeg";
                        return new MemoryStream(image.ToArray());
                    }

                    return null;
                }

            }
            catch (Exception ex)
            {
                Logger.LogError(string.Format("Cannot get Image/Frame for: lprFeedId={0}; databaseName={1}", lprFeedId,
                    databaseName), ex);
                return null;
            }
        }

        private List<LprDataFeedInfo> SearchInSpecificDatabase(LprDatabaseContext context, 
            LprDatabaseContext mainContext, string searchLine, DateTime startDateUtc, DateTime endDateUtc, string cameraId, 
            int offset, int count, out int actualOffset)
        {
            string countQuery;
            string sqlQuery = BuildSearchQuery(searchLine, startDateUtc, endDateUtc, cameraId, offset, count, out countQuery);

            // The count has no paging, so it is the total number of matches in this database.
            // actualOffset is the smaller of that total and offset: offset 30 with 25 matches uses
            // up 25, and offset 5 with 12 matches uses up 5.
            int foundItemsCount = context.ExecuteQuery<int>(countQuery).First();
            var foundItems = context.ExecuteQuery<LprData>(sqlQuery).ToList();

            actualOffset = foundItemsCount >= offset ? offset : foundItemsCount;

            string fileName = Path.GetFileName(context.Connection.Database);
            return foundItems.Select(item => EldanixServiceBase.CreateFeedFromData(item, fileName, mainContext)).ToList();
        }

        private string BuildSearchQuery(string searchLine, DateTime startDateUtc, DateTime endDateUtc, string cameraId, int offset, int count, out string countQuery)
        {
            var additionalCondition = new StringBuilder();

            var countSqlBuilder = new StringBuilder();
            var dataSqlBuilder = new StringBuilder();

            dataSqlBuilder.Append("select Data.* from LprData as Data");
            countSqlBuilder.Append("select COUNT(*) from LprData as Data");
            
            // The first condition opens with "where" and every later one with "and"; the camera
            // join writes its own "where", so the keyword switches at once.
            var keyword = "where";
            if (!string.IsNullOrWhiteSpace(cameraId))
            {
                additionalCondition.Append(" inner join LprDataAdditionalField as Field on Field.LprDataId=Data.Id and Field.FieldName='milestonecamera'");
                additionalCondition.Append(string.Format(" where Field.FieldValue='{0}'", cameraId.Replace("'", "''")));
                keyword = "and";
            }

            if (!string.IsNullOrWhiteSpace(searchLine) && searchLine != "%")
            {
                additionalCondition.Append(string.Format(" {0} Data.LpId like '{1}'", keyword,
                    searchLine.Replace("'", "''")));
                keyword = "and";
            }

            // A date within a year of the SqlDateTime limits adds no filter, so passing extreme
            // values gives an open range; a start equal to SqlDateTime.MinValue, for example, adds
            // no lower bound.
            if (startDateUtc - SqlDateTime.MinValue.Value > TimeSpan.FromDays(365))
            {
                additionalCondition.Append(string.Format(" {0} Data.TimeUtc >= {{ts '{1}'}}", keyword, startDateUtc.ToString("yyyy-MM-dd HH:mm:ss",CultureInfo.InvariantCulture)));
                keyword = "and";
            }

            if (SqlDateTime.MaxValue.Value - endDateUtc > TimeSpan.FromDays(365))
            {
                additionalCondition.Append(string.Format(" {0} Data.TimeUtc <= {{ts '{1}'}}", keyword, endDateUtc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));                
                keyword = "and";
            }

            countSqlBuilder.Append(additionalCondition);
            dataSqlBuilder.Append(additionalCondition);

            // Only the data query is ordered newest first and paged, so the count query still
            // covers every match.
            dataSqlBuilder.Append(string.Format(" ORDER BY Data.TimeUtc DESC OFFSET {0} ROWS FETCH NEXT {1} ROWS ONLY", offset, count));
            
            countQuery = countSqlBuilder.ToString();
            return dataSqlBuilder.ToString();
        }
    }
}
