/*
 * Checks the free space on the drive that holds the archive working folder every 30 seconds and
 * compares it with thresholds derived from the configured maximum database size. At the critical
 * threshold it removes the oldest archive if removal is allowed, or reports that manual cleaning
 * is needed, through an alarm and optional email throttled to once per two hours. Above that, it
 * sends low-space warnings throttled to 12 or 4 hours. One lazily created instance keeps the
 * settings read in Start and the throttle timestamps shared by the timer callback and the senders.
 */
using System;
using System.IO;
using System.Timers;
using System.Configuration;
using System.Net;
using System.Net.Mail;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    internal class ServerDiskSpaceWatcher
    {
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the single instance once, even when several
        /// threads ask for it first at the same time.
        /// </summary>
        private static readonly Lazy<ServerDiskSpaceWatcher> lazy =
            new Lazy<ServerDiskSpaceWatcher>(() => new ServerDiskSpaceWatcher());

        public static ServerDiskSpaceWatcher Instance { get { return lazy.Value; } }
        /// <summary>
        /// Free megabytes on the watched drive, or -1 when no ready drive matches; refreshed at
        /// Start and on each tick.
        /// </summary>
        public long DiskSpace { get; private set; }

        private bool allowRemoving;
        /// <summary>
        /// Critical free-space threshold in MB, a percentage of the configured maximum database
        /// size; the warning levels are multiples of it.
        /// </summary>
        private int databaseFileSize;
        private static readonly IEldanixLogger Logger = EldanixLogger.GetLogger(typeof(ServerDiskSpaceWatcher));
        private string driveName;
        private string emailPassword;
        private bool enableSsl;
        private string fromEmail;
        private bool sendEmail;
        private string serverName;
        private string smtpHost;
        private int smtpPort;
        private string toEmail;
        private Timer watchTimer;
        /// <summary>
        /// DateTime.MinValue means nothing has been sent yet, so the next elapsed-hours check
        /// passes at once.
        /// </summary>
        private DateTime lastWarning;
        private DateTime lastManualCleaningWarning;

        private ServerDiskSpaceWatcher() { }

        public void Start()
        {
            // Stopping first means a repeated Start replaces the timer instead of leaving the old
            // one firing as well.
            Stop();
            lastWarning = DateTime.MinValue;
            lastManualCleaningWarning = DateTime.MinValue;
            driveName = Path.GetPathRoot(ArchiveManager.Instance.WorkingFolder);
            var userLimitSetting = ConfigurationManager.AppSettings[Constants.DatabaseUsageLimitSettingName];
            // A missing or non-numeric setting falls back to 80 percent.
            if (!int.TryParse(userLimitSetting, out int databaseUsageLimit))
                databaseUsageLimit = 80;
            var mb = ArchiveManager.Instance.GetConfiguredMaxDatabaseSize();
            // Multiplying before dividing keeps integer precision; for example, 1000 MB * 80 / 100
            // = 800 MB.
            databaseFileSize = mb * databaseUsageLimit / 100;

            // int.Parse and bool.Parse throw on a missing or malformed port or SSL value, and that
            // turns email off for the whole run.
            try
            {
                fromEmail = ConfigurationManager.AppSettings[Constants.EmailSettingName];
                toEmail = ConfigurationManager.AppSettings[Constants.EmailRecipientSettingName];
                smtpHost = ConfigurationManager.AppSettings[Constants.EmailSmtpSettingName];
                smtpPort = int.Parse(ConfigurationManager.AppSettings[Constants.EmailPortSettingName]);
                emailPassword = ConfigurationManager.AppSettings[Constants.EmailPasswordSettingName];
                enableSsl = bool.Parse(ConfigurationManager.AppSettings[Constants.EmailSslSettingName]);
                sendEmail = true;
            }
            catch (Exception e)
            {
                Logger.LogError("Can't read smtp settings", e);
                sendEmail = false;
            }

            try
            {
                // A missing or invalid value falls back to true, so automatic removal stays
                // enabled.
                allowRemoving = bool.Parse(ConfigurationManager.AppSettings[Constants.AllowRemoveOldArchivesSettingName]);
            }
            catch (Exception ex)
            {
                var msg = string.Format("Can't read {0} settings. Default value='true' would be used", Constants.AllowRemoveOldArchivesSettingName);
                Logger.LogError(msg, ex);
                allowRemoving = true;
            }

            serverName = Dns.GetHostName();
            // An initial reading gives DiskSpace a value before the first tick, 30 seconds later.
            DiskSpace = GetDiskFreeSpace();
            watchTimer = new Timer(TimeSpan.FromSeconds(30).TotalMilliseconds);
            watchTimer.Elapsed += WatchTimerElapsed;
            watchTimer.Start();
        }

        public void Stop()
        {
            if (watchTimer != null)
            {
                // The handler is detached before disposal so a pending Elapsed does not call into
                // a stopped watcher.
                watchTimer.Elapsed -= WatchTimerElapsed;
                watchTimer.Stop();
                watchTimer.Dispose();
                watchTimer = null;
            }
        }

        private void CleanDiscSpaceAndSendNotification()
        {
            // These defaults describe the failure case; they are replaced only when an archive was
            // actually removed.
            var infoMessage = "Can't perform automatic cleaning. " +
                              "There are no old archives for removing. " +
                              "Manual disk cleaning required in order to accept new LPR data";
            var subject = "Disk Cleaning required";
            var alarmType = "NeedManualCleaning";

            try
            {
                var archive = ArchiveManager.Instance.RemoveOldestArchive();
                if (archive != null)
                {
                    infoMessage = string.Format("The server is out of disk space. " +
                        "Archived LPR data from {0} till {1} , filename={2} was removed.",
                        archive.LprStartDateUtc,
                        archive.LprEndDateUtc,
                        archive.DatabaseName);
                    subject = "LPR data was removed";
                    alarmType = "LPRsRemoved";
                    // Clearing the throttle lets the removal notice go out even if a
                    // manual-cleaning notice was sent recently.
                    lastManualCleaningWarning = DateTime.MinValue;
                }
                Logger.LogInfo(infoMessage);
            }
            catch (Exception ex)
            {
                infoMessage = "Cleaning old archive failed";
                Logger.LogError(infoMessage, ex);
            }

            // Within two hours of the last notice, the alarm and email are skipped, but removal is
            // still tried on every tick.
            if ((DateTime.Now - lastManualCleaningWarning).TotalHours <= 2)
                return;

            try
            {
                AlarmsProducer.RaiseServerAlarm(subject, infoMessage, alarmType);
                // The timestamp is set when either channel succeeds, so one working channel is
                // enough to start the two-hour throttle.
                lastManualCleaningWarning = DateTime.Now;
            }
            catch (Exception e)
            {
                Logger.LogError("Can't send Alarm", e);
            }
            try
            {
                if (sendEmail)
                {
                    // The server name goes only into the email subject, not the alarm.
                    subject = string.Format("{0} on {1}", subject, serverName);
                    SendEmail(subject, infoMessage);
                    lastManualCleaningWarning = DateTime.Now;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Can't send Email", ex);
            }
        }

        /// <summary>
        /// A drive is matched by comparing drive.Name with the working folder's path root, such as
        /// "D:\". Free bytes are truncated to whole megabytes.
        /// </summary>
        private long GetDiskFreeSpace()
        {
            foreach (var drive in DriveInfo.GetDrives())
            {
                if (!drive.IsReady || drive.Name != driveName)
                    continue;
                return drive.TotalFreeSpace / 1024 / 1024;
            }
            return -1;
        }

        private void SendEmail(string subject, string infoMessage)
        {
            using (var mailHandler = new SmtpClient(smtpHost, smtpPort))
            {
                mailHandler.EnableSsl = enableSsl;
                // The sender address also serves as the SMTP user name.
                mailHandler.Credentials = new NetworkCredential(fromEmail, emailPassword);
                var mailMessage = new MailMessage(fromEmail, toEmail)
                {
                    Subject = subject,
                    Body = infoMessage,
                    IsBodyHtml = false
                };

                mailHandler.Send(mailMessage);
            }
        }

        private void SendWarning()
        {
            string warningRemoval = string.Format("Archived LPR data will be automatically removed once the disk space reached the critical limit in '{0}' Mb", databaseFileSize);
            // The automatic-removal sentence is added only when removal is enabled; otherwise an
            // empty string is inserted.
            var message = String.Format("Drive '{0}' on Milesone server '{1}' is running out of space. Please clean the disk in order to accept new LPRs. {2}", driveName, serverName, allowRemoving ? warningRemoval : "");
            try
            {
                AlarmsProducer.RaiseServerAlarm("Low disk space", message, "LowDiskSpace");
                lastWarning = DateTime.Now;
                Logger.LogInfo("Alarm with warning sent. " + message);
            }
            catch (Exception e)
            {
                Logger.LogError("Can't send Alarm", e);
            }
            try
            {
                if (sendEmail)
                {
                    var subject = string.Format("Low disk space on {0}", serverName);
                    SendEmail(subject, message);
                    lastWarning = DateTime.Now;
                    Logger.LogInfo("Email with warning sent. " + message);
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Can't send Email", ex);
            }
        }

        /// <summary>
        /// The checks run from most to least severe, and each one that acts returns, so a tick
        /// produces at most one notification.
        /// </summary>
        private void WatchTimerElapsed(object sender, ElapsedEventArgs e)
        {
            DiskSpace = GetDiskFreeSpace();
            if (DiskSpace < 0)
                return; // no drive matches the working folder's root, so its free space is unknown

            // When removal is disabled, even critical space falls through to the warning checks
            // below.
            if (DiskSpace <= databaseFileSize && allowRemoving)
            {
                CleanDiscSpaceAndSendNotification();
                return;
            }

            // With a threshold of 800 MB, free space of 2400 MB or less warns every 12 hours, and
            // 1200 MB or less warns every 4 hours.
            if (DiskSpace <= databaseFileSize * 3)
            {
                var time = DateTime.Now - lastWarning;
                if (time.TotalHours >= 12)
                {
                    SendWarning();
                    return; // to avoid instant two warnings sends
                }
            }

            // Space below 1.5x also passed the 3x check above, so this branch fires only when the
            // 12-hour wait has not passed but 4 hours have.
            if (DiskSpace <= databaseFileSize * 1.5)
            {
                var time = DateTime.Now - lastWarning;
                if (time.TotalHours >= 4)
                {
                    SendWarning();
                    return; // to avoid instant two warnings sends
                }
            }

            // After free space recovers above 3x, both throttles reset, so a later drop warns
            // immediately.
            if (DiskSpace > databaseFileSize * 3)
            {
                lastWarning = DateTime.MinValue;
                lastManualCleaningWarning = DateTime.MinValue;
            }
        }
    }
}
