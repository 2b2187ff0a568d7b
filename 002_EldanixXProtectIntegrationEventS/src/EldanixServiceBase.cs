/*
 * Serves as the base for the plugin's web services: it holds the logger, the shared LINQ to SQL
 * DataContext and the WaitArchiving gate, and keeps them in step with ArchiveManager's archiving
 * events. The gate starts signalled, is reset once archiving has started, and is set again only
 * after the context has been rebuilt on the active archive's connection string. Static helpers
 * turn an LprData record into an LprDataFeedInfo by adding the camera id and name from a cached
 * platform lookup and the first black-list row whose plate matches case-insensitively.
 */
using System;
using System.Collections.Concurrent;
using System.Data.SqlServerCe;
using System.Linq;
using System.Threading;

using Eldanix.XProtectIntegration.Common;

using VideoOS.Platform;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    abstract class EldanixServiceBase: DisposableBase
    {
        protected readonly IEldanixLogger Logger;
        protected readonly ManualResetEvent WaitArchiving;
        /// <summary>
        /// The cache is static, so every service instance shares it, and ConcurrentDictionary lets
        /// concurrent feed creation read and add entries.
        /// </summary>
        static readonly ConcurrentDictionary<Guid, string> cameraNameCache = new ConcurrentDictionary<Guid, string>();

        public static LprDataFeedInfo CreateFeedFromData(LprData lprData, string databaseName, LprDatabaseContext mainContext)
        {
            // The boolean result is ignored, so cameraId and cameraName are passed on as found,
            // possibly null.
            TryExtractCameraProperties(lprData, out var cameraId, out var cameraName);

            var blackListLpr = GetBlackListLpr(lprData, mainContext);
            var lprDataFeedInfo = LprDataFeedInfo.CreateFromData(lprData, cameraId, cameraName, blackListLpr);
            lprDataFeedInfo.DatabaseName = databaseName;

            return lprDataFeedInfo;
        }

        internal static LprDatabaseContext CreateAndInitDataContext(string connectionString)
        {
            return new LprDatabaseContext(new SqlCeConnection(connectionString));
        }

        internal static void DisposeDataContext(LprDatabaseContext context)
        {
            context?.Dispose();

        }

        protected void DisposeDataContext()
        {
            DisposeDataContext(DataContext);
        }

        private static string GetCameraNameById(Guid id)
        {
            // Names are cached only when the configuration knows the camera, so an unknown id is
            // looked up again on every call and yields null.
            if (!cameraNameCache.ContainsKey(id))
            {
                var item = Configuration.Instance.GetItem(id, Kind.Camera);
                if (item != null)
                {
                    var name = item.Name;
                    cameraNameCache.AddOrUpdate(id, name, (key, val) => name);
                }
            }
            if (cameraNameCache.ContainsKey(id))
            {
                return cameraNameCache[id];
            }
            else
            {
                return null;
            }
        }

        static LprDataAdditionalField GetCameraProperty(LprData lprData)
        {
            if (lprData.LprDataAdditionalField != null)
            {
                // Field names match regardless of case, and a record with no additional fields, or
                // without the camera field, gives null.
                return lprData.LprDataAdditionalField.FirstOrDefault(item => string.Equals(item.FieldName, Constants.CameraIdPropertyName, StringComparison.InvariantCultureIgnoreCase));
            }
            else
            {
                return null;
            }
        }

        private static bool TryExtractCameraProperties(LprData lprData, out string cameraId, out string cameraName)
        {
			cameraId = null;
            cameraName = null;
            var cameraData = GetCameraProperty(lprData);
            if (cameraData != null)
            {
                Guid cameraGuid;
                if (Guid.TryParse(cameraData.FieldValue, out cameraGuid))
                {
                    cameraName = GetCameraNameById(cameraGuid);
                    cameraId = cameraGuid.ToString();
                    // cameraId is set whenever the value parses as a GUID, but a true result also
                    // needs a non-blank name. A value such as "not-a-guid" leaves both null and
                    // returns false.
                    return !String.IsNullOrWhiteSpace(cameraName);
                }
            }
            return false;
        }

        protected NotificationService NotificationService { get; private set; }

        protected EldanixServiceBase(NotificationService notificationService)
        {
            NotificationService = notificationService;
            Logger = EldanixLogger.GetLogger(GetType());
            InitDataContext();

            // The gate starts signalled, so calls proceed until an archiving start resets it.
            WaitArchiving = new ManualResetEvent(true);

            // Subscribing to the singleton keeps this instance referenced by it until
            // DisposeManagedResources unsubscribes.
            ArchiveManager.Instance.ArchivingStarted += ArchiveManagerArchivingStarted;
            ArchiveManager.Instance.ArchivingFinished += ArchiveManagerArchivingFinished;
            ArchiveManager.Instance.ArchivingStarting += ArchiveManagerArchivingStarting;
        }

        void ArchiveManagerArchivingFinished(object sender, EventArgs e)
        {
            OnArchivingFinished();
        }

        void ArchiveManagerArchivingStarted(object sender, EventArgs e)
        {
            OnArchivingStarted(false);
        }

        void ArchiveManagerArchivingStarting(object sender, EventArgs e)
        {
            // The early stage reaches OnArchivingStarted with true, which the base version
            // ignores, so only the started event closes the gate.
            OnArchivingStarted(true);
        }

        protected LprDatabaseContext DataContext { get; private set; }
        
        protected override void DisposeManagedResources()
        {
            base.DisposeManagedResources();

            ArchiveManager.Instance.ArchivingStarted -= ArchiveManagerArchivingStarted;
            ArchiveManager.Instance.ArchivingFinished -= ArchiveManagerArchivingFinished;
            ArchiveManager.Instance.ArchivingStarting -= ArchiveManagerArchivingStarting;
            DisposeDataContext();
            WaitArchiving.Dispose();
        }

        protected void InitDataContext()
        {
            DataContext = CreateAndInitDataContext(ArchiveManager.Instance.GetActive().ConnectionString);
        }

        protected virtual void OnArchivingFinished()
        {
            // The context is replaced before the gate is set, so callers released by WaitOne use a
            // context on the newly active archive.
            DisposeDataContext();
            InitDataContext();
            WaitArchiving.Set();
        }

        protected virtual void OnArchivingStarted(bool isFirstStage)
        {
            if (!isFirstStage)
                WaitArchiving.Reset();
        }

        /// <summary>
        /// UPPER on both sides makes the match case-insensitive, so a plate read as "abc123" finds
        /// a row stored as "ABC123". ExecuteQuery passes {0} as a query parameter, and only the
        /// first matching row is used.
        /// </summary>
        private static BlackListItemInfo GetBlackListLpr(LprData lprData, LprDatabaseContext mainContext)
        {
#pragma warning disable 618
            //we need to use it because it's hard to make such queries through linq
            return mainContext.ExecuteQuery<BlackList>("select top 1 * from BlackList where UPPER(Lpr)=UPPER({0})", lprData.LpId).FirstOrDefault();
#pragma warning restore 618
        }
    }
}
