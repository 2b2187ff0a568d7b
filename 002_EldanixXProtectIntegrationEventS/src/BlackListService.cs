/*
 * Provides the black-list web service operations: listing, fetching, inserting, updating and
 * deleting plate entries, plus exporting, reading and importing master data through a
 * MasterDataManager. Every operation first waits on WaitArchiving, so none runs while the base
 * class has marked archiving as in progress. Operations that write or export also clear
 * ArchiveManager's RequestBlockArchiving event while they run and set it again in a finally block.
 * All of them share one DataContext from the base class. After a failed submit or an import, that
 * context is disposed and rebuilt so later calls start clean, and successful changes are reported
 * to NotificationService.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Web;

using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    /// <summary>
    /// With a single instance and single concurrency, the service object and its shared DataContext
    /// are used by one call at a time.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class BlackListService : EldanixServiceBase, IBlackListService
    {
        private readonly MasterDataManager masterDataManager;
        
        public BlackListService(NotificationService service)
            : base(service)
        {
            // The lambda reads the DataContext property on each use, so the manager follows the
            // replacement context created after archiving, an import or a failed write.
            masterDataManager = new MasterDataManager(() => DataContext);
        }

        public BlackListItemInfo[] GetAllBlackListLprs()
        {
            WaitArchiving.WaitOne();

            // ToList runs the query first, and the cast to BlackListItemInfo is then applied in
            // memory to each row.
            return DataContext.BlackList.ToList().ConvertAll(item => (BlackListItemInfo)item).ToArray();
        }

        public void DeleteBlackListLpr(int blackListId)
        {
            WaitArchiving.WaitOne();

            // Cleared before touching the database and set again in finally, so it is restored
            // even when a fault or exception leaves the method.
            ArchiveManager.Instance.RequestBlockArchiving.Reset();

            try
            {

                var current = DataContext.BlackList.FirstOrDefault(item => item.Id == blackListId);
                // An unknown id is not an error: nothing is deleted and no notification is sent.
                if (current != null)
                {
                    DataContext.BlackList.DeleteOnSubmit(current);
                    try
                    {
                        DataContext.SubmitChanges();
                        NotificationService.OnBlackListRemoved(current.Id);
                    }
                    catch(Exception ex)
                    {
                        // The failed delete is still pending in the old context; rebuilding the
                        // context drops that change, so a later call's SubmitChanges does not
                        // retry it.
                        DisposeDataContext();
                        InitDataContext();
                        throw new WebFaultException<string>(ex.Message, HttpStatusCode.Conflict);
                    }
                }
            }
            finally
            {
                ArchiveManager.Instance.RequestBlockArchiving.Set();
            }
        }

        public BlackListItemInfo InserBlackListLpr(string lpr, int siteId, int levelId, int plateStatusId, int vehicleMakeId, int modelId, int vehicleColorId, string features, DateTime crimeTime, bool generateAlarm)
        {
            WaitArchiving.WaitOne();

            ArchiveManager.Instance.RequestBlockArchiving.Reset();

            try
            {

                // A duplicate plate is rejected before inserting, and the client receives HTTP 409
                // with the message.
                if (DataContext.BlackList.FirstOrDefault(item => item.Lpr == lpr) != null)
                {
                    throw new WebFaultException<string>($"LPR {lpr} is already exist on the black list", HttpStatusCode.Conflict);
                }
                var newItem = new BlackList
                {
                    Lpr = lpr,
                    CrimeTime = crimeTime,
                    Features = features,
                    VehicleColorId = vehicleColorId,
                    ModelId = modelId,
                    LevelId = levelId,
                    VehicleMakeId = vehicleMakeId,
                    PlateStatusId = plateStatusId,
                    SiteId = siteId,
                    GenerateAlarm = generateAlarm
                };
                DataContext.BlackList.InsertOnSubmit(newItem);

                try
                {
                    DataContext.SubmitChanges();
                }
                catch(Exception ex)
                {
                    Logger.LogError(ex);
                    DataContext.BlackList.DeleteOnSubmit(newItem);
                    throw new WebFaultException<string>(ex.Message, HttpStatusCode.Conflict);
                }
                // Reloads newItem from the database after the insert and overwrites its in-memory
                // values, so the returned and notified item carries what was stored.
                DataContext.Refresh(System.Data.Linq.RefreshMode.OverwriteCurrentValues, newItem);
                NotificationService.OnBlackListAddedOrUpdated(newItem);
                return newItem;
            }
            finally
            {
                ArchiveManager.Instance.RequestBlockArchiving.Set();
            }
        }
         
        public BlackListItemInfo UpdateBlackListLpr(int blackListId, string lpr, int siteId, int levelId, int plateStatusId, int vehicleMakeId, int modelId, int vehicleColorId, string features, DateTime crimeTime, bool generateAlarm)
        {
            WaitArchiving.WaitOne();
            ArchiveManager.Instance.RequestBlockArchiving.Reset();

            try
            {
                var currentItem = DataContext.BlackList.FirstOrDefault(item => item.Id == blackListId);
                // A missing id yields 404, while a plate already used by a different row yields
                // 409. The Id check excludes the row's own plate, so keeping the same plate is
                // allowed.
                if (currentItem == null)
                {
                    throw new WebFaultException<string>($"there is no black list item with id: {blackListId}", HttpStatusCode.NotFound);
                }
                if (DataContext.BlackList.FirstOrDefault(item => item.Lpr == lpr && item.Id != blackListId) != null)
                {
                    throw new WebFaultException<string>($"LPR {lpr} is already exist on the black list", HttpStatusCode.Conflict);
                }
                try
                {
                    currentItem.CrimeTime = crimeTime;
                    currentItem.Features = features;
                    // Single throws when no row matches. An unknown related id, such as levelId 99
                    // with no Level 99, therefore lands in the catch below and becomes a 409 after
                    // the context is rebuilt.
                    currentItem.Level = DataContext.Level.Single(item => item.Id == levelId);
                    currentItem.Lpr = lpr;
                    currentItem.Model = DataContext.Model.Single(item => item.Id == modelId);
                    currentItem.PlateStatus = DataContext.PlateStatus.Single(item => item.Id == plateStatusId);
                    currentItem.Site = DataContext.Site.Single(item => item.Id == siteId);
                    currentItem.VehicleColor = DataContext.VehicleColor.Single(item => item.Id == vehicleColorId);
                    currentItem.VehicleMake = DataContext.VehicleMake.Single(item => item.Id == vehicleMakeId);
                    currentItem.GenerateAlarm = generateAlarm;

                    DataContext.SubmitChanges();
                }
                catch (Exception ex)
                {
                    Logger.LogError("Can't UpdateBlackListLpr", ex);
                    // Rebuilding the context discards the partly modified currentItem, so its
                    // unsaved changes are not submitted by a later call.
                    DisposeDataContext();
                    InitDataContext();
                    throw new WebFaultException<string>(ex.Message, HttpStatusCode.Conflict);
                }

                NotificationService.OnBlackListAddedOrUpdated(currentItem);
                return currentItem;
            }
            finally
            {
                ArchiveManager.Instance.RequestBlockArchiving.Set();
            }
        }

        public BlackListItemInfo GetBlackListLprById(int id)
        {
            WaitArchiving.WaitOne();
            // When no row has this id, FirstOrDefault yields null before the conversion to
            // BlackListItemInfo.
            return DataContext.BlackList.FirstOrDefault(item => item.Id == id);
        }

        /// <summary>
        /// Export master data to stream.Xlsx file
        /// </summary>
        /// <returns>stream.xlsx</returns>
        public Stream ExportMasterData()
        {
            WaitArchiving.WaitOne();

            ArchiveManager.Instance.RequestBlockArchiving.Reset();

            try
            {
                // Export runs under the same archiving block as the writes, and any failure is
                // logged and reported as HTTP 400.
                return this.masterDataManager.Export();
            }
            catch (Exception ex)
            {
                Logger.LogError("Export failed", ex);
                throw new WebFaultException<string>(ex.Message, HttpStatusCode.BadRequest);
            }
            finally
            {
                ArchiveManager.Instance.RequestBlockArchiving.Set();
            }
        }

        public BlackListMasterData GetBlackListMasterData()
        {
            WaitArchiving.WaitOne();
            // This only waits for archiving; reading master data does not clear
            // RequestBlockArchiving.
            return this.masterDataManager.Get();
        }

        /// <summary>
        /// Import master data from excel file
        /// </summary>
        /// <param name="excelFileStream">Excel file</param>
        public void ImportMasterData(Stream excelFileStream)
        {
            WaitArchiving.WaitOne();

            ArchiveManager.Instance.RequestBlockArchiving.Reset();
            // Subscribers are told an import has begun, and the finally block tells them it ended,
            // whether it succeeded or failed.
            this.NotificationService.OnImportMasterDataStateChanged(true);
            try
            {
                try
                {
#pragma warning disable 618
                    // The using block disposes the stream returned by ReadStream once Import
                    // returns or throws.
                    using (var ms = excelFileStream.ReadStream())
                    {
                        masterDataManager.Import(ms);
                    }
#pragma warning restore 618
                }
                catch (Exception ex)
                {
                    Logger.LogError("Import failed", ex);

                    throw new WebFaultException<string>(ex.Message, HttpStatusCode.BadRequest);
                }

                // A separate try gives context-refresh failures their own log message, and both
                // kinds of failure reach the client as HTTP 400.
                try
                {
                    // The context is rebuilt after a successful import so that later calls do not
                    // see entities cached before it.
                    this.DisposeDataContext();
                    this.InitDataContext();
                }
                catch (Exception ex)
                {
                    Logger.LogError("Cannot refresh Database Context after import. Please restart Milestone Event Service", ex);
                    throw new WebFaultException<string>(ex.Message, HttpStatusCode.BadRequest);
                }
            }
            finally
            {
                ArchiveManager.Instance.RequestBlockArchiving.Set();
                this.NotificationService.OnImportMasterDataStateChanged(false);
            }
            
        }
    }
}
