/*
 * Keeps a list of SQL Server Compact database files in a working folder and stores that list in
 * ArchiveInfo.xml. Init loads the list and makes sure one entry is active (not archived). It then
 * starts a loop that wakes every five minutes and checks how full the active file is against a
 * configured maximum. When usage reaches the limit, a new database is created from an embedded
 * empty template and seeded with master data and the black list. The old entry gets its LPR date
 * range and is marked archived, and the new one becomes active. Events are raised around
 * archiving, and two ManualResetEvents let other code hold off archiving or see that an old
 * archive is being deleted.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlServerCe;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    class ArchiveManager
    {
        /// <summary>
        /// Location of ArchiveInfo.xml inside the working folder; SaveToFile writes it and
        /// LoadFromFile reads it.
        /// </summary>
        private readonly string filePath;
        private readonly IEldanixLogger logger;
        /// <summary>
        /// Percentage of the configured maximum size at which the active database is archived.
        /// </summary>
        private readonly int usageLimit;

        /// <summary>
        /// Additions build a new array and swap the reference, while flags such as IsArchived and
        /// the LPR dates are changed on the existing items in place.
        /// </summary>
        private ArchiveInfo[] archives;
        /// <summary>
        /// Created by Init and cancelled by DeInit; its token is the only way to stop the
        /// background size-check loop.
        /// </summary>
        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// The constructor runs once, on first access to Instance, so configuration is read at that
        /// point and never re-read.
        /// </summary>
        private static readonly Lazy<ArchiveManager> lazy = new Lazy<ArchiveManager>(() => new ArchiveManager());

        private ArchiveManager()
        {
            logger = EldanixLogger.GetLogger(GetType());

            ConnectionStringTemplate = ConfigurationManager.AppSettings[Constants.DatabaseConnectionSettingName];
            WorkingFolder = ConfigurationManager.AppSettings[Constants.ServerPluginWorkingFolderSettingName];

            var usage = ConfigurationManager.AppSettings[Constants.DatabaseUsageLimitSettingName];
            if (!int.TryParse(usage, out usageLimit))
            {
                // A missing or non-integer setting leaves the threshold at 80 percent.
                usageLimit = 80;
            }

            filePath = Path.Combine(WorkingFolder, "ArchiveInfo.xml");
            
            // Both events start signalled, meaning archiving is not held off and no archive
            // removal is in progress.
            RequestBlockArchiving = new ManualResetEvent(true);
            RemovingArchive = new ManualResetEvent(true);
        }

        public event EventHandler ArchivingFinished;
        public event EventHandler ArchivingStarted;
        public event EventHandler ArchivingStarting;

        public static ArchiveManager Instance
        {
            get { return lazy.Value; }
        }

        public string ConnectionStringTemplate { get; private set; }

        public ManualResetEvent RequestBlockArchiving { get; private set; }
        public ManualResetEvent RemovingArchive { get; private set; }
        public string WorkingFolder { get; private set; }

        /// <summary>
        /// Only requests cancellation and does not wait for the loop to exit; Init calls this first
        /// so a second Init stops the earlier loop.
        /// </summary>
        public void DeInit()
        {
            if (cancellationTokenSource != null)
            {
                cancellationTokenSource.Cancel();
            }
        }

        /// <summary>
        /// Swallows and logs any write error, so callers such as Init and archiving continue even
        /// when the XML cannot be saved.
        /// </summary>
        public void Flush()
        {
            try
            {
                SaveToFile();
            }
            catch (Exception exception)
            {
                logger.LogError("Cannot save archives information", exception);
            }
        }

        /// <summary>
        /// Returns the first entry whose IsArchived is false, or null if there is none; ToList
        /// takes a snapshot before searching.
        /// </summary>
        public ArchiveInfo GetActive()
        {
            return archives
                .ToList()
                .FirstOrDefault(item => item.IsArchived == false);
        }

        /// <summary>
        /// An archive is kept when its LPR range overlaps the requested range, that is, when its
        /// start is at or before the query end and its end is at or after the query start. For
        /// example, an archive covering day 3 to day 5 matches a query for day 5 to day 9, because
        /// 3 ≤ 9 and 5 ≥ 5. Results come newest first.
        /// </summary>
        public ArchiveInfo[] GetArchivedByDatesDescending(DateTime startUtc, DateTime endUtc)
        {
            var startShortUtc = startUtc.ToUtcBeginningOfDay();
            var endShortUtc = endUtc.ToUtcEndOfDay();
            return archives
                .ToList()
                .Where(item => item.IsArchived == true)
                                .Where(item =>
                                    {
                                        var start = item.LprStartDateUtc;
                                        var end = item.LprEndDateUtc;
                                        return start <= endShortUtc && end >= startShortUtc;
                    })
                    .OrderByDescending(item => item.LprStartDateUtc)
                    .ToArray();
        }

        /// <summary>
        /// Matches the file name case-insensitively and returns null when no entry has that name.
        /// </summary>
        public ArchiveInfo GetByName(string databaseName)
        {
            return archives
                .ToList()
                .FirstOrDefault(item => string.Equals(item.DatabaseName, databaseName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Deletes the file of the archive with the earliest LPR start whose file still exists, and
        /// returns that entry, or null if none qualifies. The entry itself stays in the list.
        /// RemovingArchive is reset for the duration and set again in finally, even when
        /// File.Delete throws.
        /// </summary>
        public ArchiveInfo RemoveOldestArchive()
        {
            try
            {
                RemovingArchive.Reset();
                // The list is sorted newest first, so LastOrDefault picks the oldest archive that
                // still has a file on disk.
                var archive = GetArchivedByDatesDescending(DateTime.MinValue, DateTime.MaxValue)
                    .LastOrDefault(item => File.Exists(Path.Combine(WorkingFolder, item.DatabaseName)));
                if (archive == null)
                {
                    return null;
                }

                var file = Path.Combine(WorkingFolder, archive.DatabaseName);
                File.Delete(file);
                return archive;
            }
            finally
            {
                RemovingArchive.Set();
            }
        }

        /// <summary>
        /// The order matters here: stop any earlier loop, reset the events, load the list,
        /// guarantee an active entry, then start the loop.
        /// </summary>
        public void Init()
        {
            DeInit();

            cancellationTokenSource = new CancellationTokenSource();

            RequestBlockArchiving.Set();
            RemovingArchive.Set();

            try
            {
                LoadFromFile();
            }
            catch (Exception exception)
            {
                // A missing or unreadable XML file leaves an empty list, so the steps below create
                // or adopt an active database.
                archives = new ArchiveInfo[0];
                logger.LogError("Cannot load database archives information", exception);
            }
            // When nothing is active, the newest archived entry with an existing file is
            // reactivated. Otherwise the default database file is adopted if present, or else a
            // new one is created from the template.
            if (GetActive() == null)
            {
                var existed = GetArchivedByDatesDescending(DateTime.MinValue, DateTime.MaxValue)
                    .FirstOrDefault(item => File.Exists(Path.Combine(WorkingFolder, item.DatabaseName)));
                if (existed == null)
                {
                    var databaseName = File.Exists(Path.Combine(WorkingFolder, Constants.DefaultDatabaseName)) ? Constants.DefaultDatabaseName : CreateNewFile();
                    var newArchive = new ArchiveInfo
                    {
                        DatabaseName = databaseName,
                        IsArchived = false,
                    };
                    var list = new List<ArchiveInfo>(archives);
                    list.Add(newArchive);
                    archives = list.ToArray();

                    Flush();
                }
                else
                {
                    logger.LogError("Something wrong during Init. Default database have already been archived. Let's unarchive it for now");
                    // This change is made only in memory; it reaches the XML on the next Flush.
                    existed.IsArchived = false;
                }
            }

            // Any exception inside an iteration, including a null active entry, is logged, and the
            // loop tries again after the delay.
            Task.Run(() =>
                {
                    while (!cancellationTokenSource.IsCancellationRequested)
                    {
                        try
                        {
                            var active = GetActive();
                            // The file size is turned into whole MiB by integer division, so a
                            // 2,800.9 MiB file counts as 2800.
                            var size = new FileInfo(Path.Combine(WorkingFolder, active.DatabaseName)).Length / 1024 / 1024;

                            // Integer percentage check: 2800 * 100 / 3500 = 80, which is at or
                            // above the default limit of 80, but 2799 gives 79 and does not
                            // trigger archiving. A configured maximum of 0 causes a divide by
                            // zero, which the catch logs.
                            if (size * 100 / GetConfiguredMaxDatabaseSize() >= usageLimit)
                            {
                                logger.LogInfo("Starting archiving of: " + active.DatabaseName);
                                ArchiveActiveDatabase();
                                var newActive = GetActive();
                                logger.LogInfo("Archiving finished. New active database is: " + newActive.DatabaseName);
                            }
                        }
                        catch (Exception exception)
                        {
                            logger.LogError("Archiving failed", exception);
                        }

                        // Cancellation during the delay makes Wait throw an AggregateException
                        // outside the try, which ends the task; otherwise the while condition
                        // rechecks the token.
                        Task.Delay(TimeSpan.FromMinutes(5), cancellationTokenSource.Token).Wait();
                    }
                });
        }

        protected virtual void OnArchivingFinished()
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot cause a null invocation.
            var handler = ArchivingFinished;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnArchivingStarted()
        {
            var handler = ArchivingStarted;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        protected virtual void OnArchivingStarting()
        {
            var handler = ArchivingStarting;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Blocks until RequestBlockArchiving is signalled. It then creates and seeds the new file,
        /// records the old file's LPR range, and switches the active entry. The new file is deleted
        /// if anything fails before it has been added to the list.
        /// </summary>
        private void ArchiveActiveDatabase()
        {
            // This wait is outside the try, so ArchivingFinished is not raised if the wait itself
            // throws.
            RequestBlockArchiving.WaitOne();
            ArchiveInfo newArchive = null;
            try {
            OnArchivingStarting();
            var active = GetActive();

            // The data context reads from the current active database, which is still the source
            // of master data and LPR rows.
            using (var context = EldanixServiceBase.CreateAndInitDataContext(active.ConnectionString))
            {
                var databaseName = CreateNewFile();

                newArchive = new ArchiveInfo
                    {
                        DatabaseName = databaseName,
                        IsArchived = false,
                    };

                var masterData = new MasterDataManager(() => context).Get();

                using (var connection = new SqlCeConnection(newArchive.ConnectionString))
                {
                    // The table copies are committed together only when every InsertValues call
                    // succeeds; an exception skips Complete.
                    using (var transaction = new TransactionScope())
                    {
                        connection.Open();
                        InsertValues(connection, "Site", (command, table) => InsertIdNameTable(command, table, masterData.Sites));
                        InsertValues(connection, "Level", (command, table) => InsertIdNameTable(command, table, masterData.Levels));
                        InsertValues(connection, "PlateStatus", (command, table) => InsertIdNameTable(command, table, masterData.PlateStatuses));
                        InsertValues(connection, "VehicleColor", (command, table) => InsertIdNameTable(command, table, masterData.VehicleColors));
                        InsertValues(connection, "VehicleMake", (command, table) => InsertIdNameTable(command, table, masterData.VehicleMakes));
                        // Model rows are taken from the children of each vehicle make and inserted
                        // after VehicleMake, using the make's Id as VehicleMakeId.
                        InsertValues(connection, "Model", (command, table) => InsertIdNameWithChilds(command, table, masterData.VehicleMakes));
                        var blacklist = context.BlackList.ToList();
                        try
                        {
                            InsertValues(connection, "BlackList", (command, table) => InsertBlackList(command, table, blacklist));
                        }
                        catch (Exception exception)
                        {
                            logger.LogError("Cannot migrate Black List LPRs", exception);
                            throw;
                        }
                        transaction.Complete();
                    }
                }

                // Raised once the new file is seeded and before the old database's LPR range is
                // read.
                OnArchivingStarted();

                // Rows are ordered by TimeUtc, so the first and last rows give the range. When
                // there are no LPR rows, the existing dates are left unchanged.
                var lprs = context.LprData.OrderBy(item => item.TimeUtc).ToList();
                if (lprs.Any())
                {
                    active.LprStartDateUtc = lprs.First().TimeUtc;
                    active.LprEndDateUtc = lprs.Last().TimeUtc;
                }
            }

            // The new entry is appended before the old one is flagged archived. Until that flag
            // changes, GetActive still returns the old entry, because it comes first in the list.
            var list = new List<ArchiveInfo>(archives);
            list.Add(newArchive);
            archives = list.ToArray();

            active.IsArchived = true;
            
            Flush();
            }
            catch
            {
                // A failure before the new entry joins the list leaves an orphan file, which is
                // removed here. Once the entry is in the list, its file is kept.
                if (newArchive != null && !archives.Contains(newArchive))
                {
                    File.Delete(Path.Combine(WorkingFolder, newArchive.DatabaseName));
                }
                throw;
            }
            finally
            {
                // Runs after both success and failure, so listeners that saw ArchivingStarting
                // always also get ArchivingFinished.
                OnArchivingFinished();
            }
        }

        /// <summary>
        /// Builds the file name from the default database's name without its extension, an
        /// underscore, the seed and ".sdf". For example, seed "abc" gives "&lt;default
        /// name&gt;_abc.sdf".
        /// </summary>
        private string ConcatNewName(string seed)
        {
            return string.Format("{0}_{1}.sdf", Path.GetFileNameWithoutExtension(Constants.DefaultDatabaseName), seed);
        }

        /// <summary>
        /// Copies the embedded empty database into the working folder under a new GUID-based name.
        /// FileMode.Create would overwrite a file with the same name.
        /// </summary>
        private string CreateNewFile()
        {
            var databaseName = GetNextDatabaseName();
            var filePath = Path.Combine(WorkingFolder, databaseName);
            using (var targetFile = new FileStream(filePath, FileMode.Create))
            using (var emptyDatabase = Assembly.GetExecutingAssembly().GetManifestResourceStream("Eldanix.XProtectIntegration.EventServerPlugin.LprDatabaseEmpty.sdf"))
            {
                emptyDatabase.CopyTo(targetFile);
            }
            return databaseName;
        }

        /// <summary>
        /// Looks for a connection-string segment containing "max", "database" and "size" in any
        /// case. For example, "Max Database Size=4091" yields 4091. The value 3500 is returned when
        /// no such segment exists, when it lacks exactly one '=', or when its value is not an
        /// integer.
        /// </summary>
        public int GetConfiguredMaxDatabaseSize()
        {
            var defaultSize = 3500;
            var values = ConnectionStringTemplate.Split(';');
            var item = values.FirstOrDefault(part =>
                {
                    var value = part.ToLower();
                    return value.Contains("max") && value.Contains("database") && value.Contains("size");
                });
            if (item == null)
            {
                return defaultSize;
            }
            var pair = item.Split('=');
            if (pair.Length != 2)
            {
                return defaultSize;
            }
            int result;
            if (!int.TryParse(pair[1], out result))
            {
                return defaultSize;
            }
            return result;
        }

        private string GetNextDatabaseName()
        {
            return ConcatNewName(Guid.NewGuid().ToString());
        }

        /// <summary>
        /// Runs one statement per item and expects exactly one affected row each time; any other
        /// count throws DataException, which aborts the surrounding transaction. Parameters are
        /// cleared before getCommandText runs, because that callback adds the parameters for the
        /// current item.
        /// </summary>
        private void Insert<T>(SqlCeCommand command, string tableName, List<T> values, Func<T, string> getCommandText)
        {
            if (values == null || !values.Any())
            {
                return;
            }
            values.ForEach(item =>
                {
                    command.Parameters.Clear();
                    command.CommandText = getCommandText.Invoke(item);
                    var effected = command.ExecuteNonQuery();
                    if (effected != 1)
                    {
                        throw new DataException(string.Format("Table '{0}' was not migrated successfully", tableName));
                    }
                });
        }

        /// <summary>
        /// Lpr and Features are passed as parameters, while the numeric ids are formatted straight
        /// into the SQL. CrimeTime uses invariant-culture formatting inside a {ts '...'} literal,
        /// and the doubled braces in the format string produce single braces in the output. Returns
        /// the highest Id, or 1 when the list is empty, for reseeding the identity.
        /// </summary>
        private int InsertBlackList(SqlCeCommand command, string tableName, List<BlackList> blackLists)
        {
            if (blackLists == null || !blackLists.Any())
            {
                return 1;
            }
            Insert(command, tableName, blackLists, item =>
                {
                    command.Parameters.AddWithValue("@lpr", item.Lpr ?? string.Empty);
                    command.Parameters.AddWithValue("@features", item.Features ?? string.Empty);
                    return string.Format(
                        "INSERT INTO BlackList ([Id],[Lpr],[SiteId],[LevelId],[PlateStatusId],[VehicleMakeId],[ModelId],[VehicleColorId],[Features],[CrimeTime],[GenerateAlarm]) \r\n"+
                            "VALUES ({0},@lpr,{1},{2},{3},{4},{5},{6},@features,{{ts '{7}'}},{8});",
                        item.Id,
                        item.SiteId,
                        item.LevelId,
                        item.PlateStatusId,
                        item.VehicleMakeId,
                        item.ModelId,
                        item.VehicleColorId,
                        item.CrimeTime.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                        item.GenerateAlarm ? 1 : 0);
                });
            return blackLists.Max(item => item.Id);
        }
        /// <summary>
        /// The table name is formatted into the statement and only Name is a parameter. Returns the
        /// highest Id, or 1 when there are no values.
        /// </summary>
        private int InsertIdNameTable(SqlCeCommand command, string tableName, IdName[] values)
        {
            if (values == null || !values.Any())
            {
                return 1;
            }
            Insert(command, tableName, values.ToList(), item =>
                {
                    command.Parameters.AddWithValue("@name", item.Name ?? string.Empty);
                    return string.Format("INSERT INTO {0} ([Id],[Name]) VALUES ({1},@name);", tableName, item.Id);
                });
            return values.Max(item => item.Id);
        }

        /// <summary>
        /// Returns the highest child Id; DefaultIfEmpty gives 1 when no make has children, so Max
        /// does not throw.
        /// </summary>
        private int InsertIdNameWithChilds(SqlCeCommand command, string tableName, IdNameWithChilds[] values)
        {
            if (values == null || !values.Any())
            {
                return 1;
            }
            values.ToList().ForEach(item => 
                {
                    item.Childs.ToList().ForEach(child =>
                    {
                        command.Parameters.Clear();
                        command.Parameters.AddWithValue("@name", child.Name ?? string.Empty);
                        command.CommandText = string.Format(
                            "INSERT INTO [Model] ([Id],[Name],[VehicleMakeId]) VALUES ({0},@name,{1});", 
                            child.Id, 
                            item.Id);
                        var effected = command.ExecuteNonQuery();
                        if (effected != 1)
                        {
                            throw new DataException(string.Format("Table '{0}' was not migrated successfully", tableName));
                        }
                    });
                });
            return values.SelectMany(item => item.Childs).Select(item => item.Id).DefaultIfEmpty(1).Max();
        }

        /// <summary>
        /// Turns IDENTITY_INSERT on so the copied rows keep their original Ids. Afterwards it turns
        /// it off and reseeds the identity to the highest Id plus one; for example, a highest Id of
        /// 42 gives IDENTITY (43,1). If the insert throws, max stays 1 and the table is reseeded to
        /// 2 before the exception propagates.
        /// </summary>
        private void InsertValues(SqlCeConnection connection, string tableName, Func<SqlCeCommand, string, int> executeInsert)
        {
            using (var command = new SqlCeCommand(string.Format("SET IDENTITY_INSERT {0} ON;", tableName), connection))
            {
                command.ExecuteNonQuery();
                var max = 1;
                try
                {
                    max = executeInsert.Invoke(command, tableName);
                }
                finally
                {
                    command.Parameters.Clear();
                    command.CommandText = string.Format("SET IDENTITY_INSERT {0} OFF;", tableName);
                    command.ExecuteNonQuery();
                    command.CommandText = string.Format("ALTER TABLE {0} ALTER COLUMN [Id] IDENTITY ({1},1);", tableName, ++max);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Throws when the XML file is missing or malformed, which Init catches. Entries whose
        /// database file no longer exists are dropped while loading.
        /// </summary>
        private void LoadFromFile()
        {
            var contract = new DataContractSerializer(typeof(ArchiveInfo[]));
            using (var fileStream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                archives = ((ArchiveInfo[])contract.ReadObject(fileStream))
                    .ToList()
                    .Where(item => File.Exists(Path.Combine(WorkingFolder, item.DatabaseName)))
                    .ToArray();
            }
        }

        /// <summary>
        /// Serialises a snapshot of the current array and overwrites any earlier file.
        /// </summary>
        private void SaveToFile()
        {
            var copyInOrder = archives.ToArray();

            var contract = new DataContractSerializer(copyInOrder.GetType());
            using (var fileStream = File.Create(filePath))
            {
                contract.WriteObject(fileStream, copyInOrder);
                fileStream.Flush();
                fileStream.Close();
            }
        }
    }
}
