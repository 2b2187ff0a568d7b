/*
 * Runs as a service-side background plugin that hosts four WCF services: Notification, Feed,
 * DataRetrieve and BlackList. Init starts the archive manager, the services and the disk space
 * watcher, then starts a loop that checks once a minute and restarts any host whose field is null.
 * A host's field becomes null when its start fails or when the host closes or faults, through
 * HostClosed. Feed and BlackList are built on the Notification host's singleton, so Notification
 * is started first. Close stops the watcher and archive manager, then cancels the loop and closes
 * the hosts under the same lock the loop uses.
 */
using Eldanix.XProtectIntegration.Common;
using System;
using System.Configuration;
using System.Threading;
using System.Threading.Tasks;
using VideoOS.Platform;
using VideoOS.Platform.Background;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Collections.Generic;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    class LprBackgroundPlugin : BackgroundPlugin
    {
        /// <summary>
        /// Each of the four host fields is null whenever its service is not running; the restart
        /// loop treats null as "start again".
        /// </summary>
        IEldanixLogger logger;

        ServiceHost feedHost;
        ServiceHost dataHost;
        ServiceHost blackListHost;
        ServiceHost notificationHost;
        NotificationService notificationService;

        CancellationTokenSource cancellationTokenSource;
        /// <summary>
        /// Makes the restart loop and Close mutually exclusive, so Close cannot stop hosts while
        /// the loop is creating them.
        /// </summary>
        object lockObject;

        public override Guid Id
        {
            get { return Constants.LprBackgroundPluginId; }
        }

        public override string Name
        {
            get { return "LprBackgroundPlugin"; }
        }

        public override List<EnvironmentType> TargetEnvironments
        {
            get { return new List<EnvironmentType>(new[] { EnvironmentType.Service }); }
        }

        public override void Close()
        {
            ServerDiskSpaceWatcher.Instance.Stop();
            ArchiveManager.Instance.DeInit();
            lock (lockObject)
            {
                // Cancelling inside the lock means that any later loop pass sees cancellation at
                // its re-check and starts nothing after the hosts are stopped.
                cancellationTokenSource.Cancel();
                StopServices();
            }
        }

        public override void Init()
        {
            lockObject = new object();
            logger = EldanixLogger.GetLogger(GetType());
            cancellationTokenSource = new CancellationTokenSource();

            ArchiveManager.Instance.Init();

            notificationHost = StartNotificationService();
            feedHost = StartFeedService();
            dataHost = StartDataRetrieveService();
            blackListHost = StartBlackListService();

            ServerDiskSpaceWatcher.Instance.Start();

            Task.Run(() =>
            {
                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    lock (lockObject)
                    {
                        // Checked again after taking the lock because Close may have cancelled
                        // while this pass was waiting for the lock.
                        if (cancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                        if (notificationHost == null)
                        {
                            notificationHost = StartNotificationService();
                        }
                        if (feedHost == null)
                        {
                            feedHost = StartFeedService();
                        }
                        if (dataHost == null)
                        {
                            dataHost = StartDataRetrieveService();
                        }
                        if (blackListHost == null)
                        {
                            blackListHost = StartBlackListService();
                        }
                    }
                    // The wait ends early when Close cancels the token; Wait then throws, and that
                    // ends the background task.
                    Task.Delay(TimeSpan.FromMinutes(1), cancellationTokenSource.Token).Wait();
                }
            });
        }

        ServiceHost StartBlackListService()
        {
            logger.LogInfo("Starting Eldanix BlackList service");
            try
            {
                string addressForService = ConfigurationManager.AppSettings[Constants.ManagementServiceAddressSettingName].Replace("+", "localhost");
                // If the Notification host is null, this throws; the catch logs it and returns
                // null, so the loop tries again a minute later.
                BlackListService service = new BlackListService((NotificationService)notificationHost.SingletonInstance);

                ServiceHost host = new ServiceHost(service, new Uri(string.Format("{0}/{1}", addressForService, "BlackList")));
                WebHttpBehavior webBehavior = new WebHttpBehavior();

                var endpoint = host.AddServiceEndpoint(typeof(IBlackListService), BindingFactory.CreateBinding(), "");
                endpoint.Behaviors.Add(webBehavior);
                host.Open();

                logger.LogInfo("Eldanix BlackList service started");
                host.Closed += HostClosed;
                host.Faulted += HostClosed;
                return host;
            }
            catch (Exception ex)
            {
                logger.LogError("Cannot start Eldanix BlackList service", ex);
                return null;
            }
        }

        /// <summary>
        /// Handles both Closed and Faulted. It clears whichever field holds this host so the
        /// restart loop rebuilds it, then unsubscribes and aborts the host so its handlers do not
        /// fire again.
        /// </summary>
        private void HostClosed(object sender, EventArgs e)
        {
            ServiceHost host = sender as ServiceHost;
            if (host == feedHost)
            {
                feedHost = null;
            }
            if (host == blackListHost)
            {
                blackListHost = null;
            }
            if (host == dataHost)
            {
                dataHost = null;
            }
            if (host == notificationHost)
            {
                notificationHost = null;
            }
            host.Closed -= HostClosed;
            host.Faulted -= HostClosed;
            host.Abort();
        }

        ServiceHost StartNotificationService()
        {
            logger.LogInfo("Starting Eldanix Notification service");
            try
            {
                string addressForService = ConfigurationManager.AppSettings[Constants.ManagementServiceAddressSettingName].Replace("+", "localhost");
                // The same NotificationService instance is reused on every restart, so Feed and
                // BlackList services created later share it with the earlier ones.
                NotificationService service = notificationService ?? (notificationService = new NotificationService());

                ServiceHost host = new ServiceHost(service, new Uri(string.Format("{0}/{1}", addressForService, "Notifications")));
                host.AddServiceEndpoint(typeof(IClientNotificationService), BindingFactory.CreateNotificationBinding(), "");
                host.Open();

                logger.LogInfo("Eldanix Notification service started");
                host.Closed += HostClosed;
                host.Faulted += HostClosed;
                return host;
            }
            catch (Exception ex)
            {
                logger.LogError("Cannot start Eldanix Notification service", ex);
                return null;
            }
        }

        ServiceHost StartDataRetrieveService()
        {
            logger.LogInfo("Starting Eldanix DataRetrieve service");
            try
            {
                string addressForService = ConfigurationManager.AppSettings[Constants.ManagementServiceAddressSettingName].Replace("+", "localhost");

                // Unlike the other services, this one is hosted by type, so WCF creates the
                // DataRetrieveService instances itself.
                ServiceHost host = new ServiceHost(typeof(DataRetrieveService), new Uri(string.Format("{0}/{1}", addressForService, "Data")));
                WebHttpBehavior webBehavior = new WebHttpBehavior();

                var endpoint = host.AddServiceEndpoint(typeof(IDataRetrieveService), BindingFactory.CreateBinding(), "");
                endpoint.Behaviors.Add(webBehavior);
                host.Open();

                logger.LogInfo("Eldanix DataRetrieve service started");
                host.Closed += HostClosed;
                host.Faulted += HostClosed;
                return host;
            }
            catch (Exception ex)
            {
                logger.LogError("Cannot start Eldanix DataRetrieve service", ex);
                return null;
            }
        }

        ServiceHost StartFeedService()
        {
            logger.LogInfo("Starting Eldanix Feed service");
            try
            {
                string addressForService = ConfigurationManager.AppSettings[Constants.ManagementServiceAddressSettingName].Replace("+", "localhost");
                FeedService service = new FeedService((NotificationService)notificationHost.SingletonInstance);

                // This service is hosted at the configured base address itself, and its endpoint
                // is added under the relative path "/lpr".
                ServiceHost host = new ServiceHost(service, new Uri(addressForService));
                WebHttpBehavior webBehavior = new WebHttpBehavior();

                var endpoint = host.AddServiceEndpoint(typeof(IServerFeedService), BindingFactory.CreateBinding(), "/lpr");
                endpoint.Behaviors.Add(webBehavior);
                host.Open();

                logger.LogInfo("Eldanix Feed service started");
                host.Closed += HostClosed;
                host.Faulted += HostClosed;
                return host;
            }
            catch (Exception ex)
            {
                logger.LogError("Cannot start Eldanix Feed service", ex);
                return null;
            }
        }

        /// <summary>
        /// Notification is closed last, after Feed and BlackList, the two services built on its
        /// singleton.
        /// </summary>
        void StopServices()
        {
            StopService(feedHost);
            feedHost = null;
            StopService(dataHost);
            dataHost = null;
            StopService(blackListHost);
            blackListHost = null;
            StopService(notificationHost);
            notificationHost = null;
        }

        /// <summary>
        /// Unsubscribes before closing so HostClosed does not run for a shutdown that was requested
        /// on purpose; null hosts are skipped.
        /// </summary>
        void StopService(ServiceHost host)
        {
            if (host != null)
            {
                host.Closed -= HostClosed;
                host.Faulted -= HostClosed;
                host.Close();
            }
        }
    }
}
