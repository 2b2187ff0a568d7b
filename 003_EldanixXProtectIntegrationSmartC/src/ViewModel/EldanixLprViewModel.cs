/*
 * View model for the LPR plugin that keeps a live feed of plate reads and runs paged searches
 * against the data-retrieve service. Init first calls DeInit, then attaches the status receiver,
 * opens one channel for the feed and one for search, fills the camera list, and starts a
 * three-second timer. Each timer tick asks the feed channel for items newer than the last seen id
 * and prepends them to Feeds. Search commands run Search on the search channel, 100 rows per page,
 * with Offset moving by that page size. Both channels are replaced only when they are found
 * faulted after a failed call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Data.SqlTypes;
using System.Linq;
using System.Net.Security;
using System.ServiceModel;
using System.Timers;
using System.Windows;

using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.SmartClientPlugin.Integration;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.ViewModel
{
    /// <summary>
    /// Feed state (feedChannel, lastLprId, Feeds) and search state (channel, Offset,
    /// SearchResultFeeds) are kept apart, but search results and feed items both attach image
    /// loading to the search channel.
    /// </summary>
    internal class EldanixLprViewModel : ViewModelBase
    {
        private readonly ClientChannelsFactory clientChannelsFactory;
        private readonly ObjectsFactory objectsFactory;
        /// <summary>
        /// Page size for every search call; SearchRightCommand treats a page of exactly this many
        /// rows as a sign that more rows may follow.
        /// </summary>
        private const int SearchLenght = 100;
        private IDataRetrieveService channel;
        private IDataRetrieveService feedChannel;
        private Dictionary<string, string> allCameras;
        private DateTime endSearchDate;
        private FeedReceiver feedReceiver;
        private bool isSearching;
        /// <summary>
        /// Set after each search to Offset plus the rows returned, so it counts the rows seen up to
        /// the end of the current page.
        /// </summary>
        private int lenght;
        private int offset;
        /// <summary>
        /// Id of the newest feed item received so far; each poll asks only for items after it, and
        /// it starts at 0.
        /// </summary>
        private int lastLprId = 0;
        private ObservableCollection<LprDataFeedInfo> searchResultFeeds;
        private string searchText;
        private LprDataFeedInfo selectedFeedInfo;
        private KeyValuePair<string, string> selectedSearchCamera;
        private LprDataFeedInfo selectedSearchFeedInfo;
        private DateTime startSearchDate;
        private bool useAdditionalSearchParameters = true;

        private bool isFeedInitialized = false;
        private bool isSearchInitialized = false;
        /// <summary>
        /// Free-space threshold for the disk warning, 5*1024 unless the app setting parses as an
        /// int; the warning text divides by 1024 to show GB, so the default shows as 5.
        /// </summary>
        private int warningWhenLimitRaised = 5*1024;
        /// <summary>
        /// Starts at MinValue so the first low-space status shows a warning at once.
        /// </summary>
        private DateTime lastShowWarning = DateTime.MinValue;

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so feed handling marshals
        /// changes to Feeds onto the UI thread.
        /// </summary>
        private Timer feedUpdateTimer;

        public EldanixLprViewModel(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
            var warningLimitString = ConfigurationManager.AppSettings[Constants.WarningWhenSpaceLessThanSettingName];
            int warningLimit;
            if (int.TryParse(warningLimitString, out warningLimit))
                warningWhenLimitRaised = warningLimit;
            this.clientChannelsFactory = objectsFactory.GetObject<ClientChannelsFactory>();
            Feeds = new ObservableCollection<LprDataFeedInfo>();

            // The Elapsed handler is attached in Init and not here, so no polling happens before
            // Init is called.
            feedUpdateTimer = new System.Timers.Timer(TimeSpan.FromSeconds(3).TotalMilliseconds);

            // "*" lets the search command run at once, because every search command needs
            // non-blank SearchText.
            SearchText = "*";
            Offset = 0;
            // A new search always restarts at the first page.
            SearchCommand = new AsyncDelegateCommand(() =>
            {
                Offset = 0;
                Search();
            },
            () => !string.IsNullOrWhiteSpace(SearchText) && !IsSearching);

            // Paging right is allowed only when the last page was full; for example, 37 rows on a
            // page disables it.
            SearchRightCommand = new AsyncDelegateCommand(() =>
            {
                Offset += SearchLenght;
                Search();
            }, () => !string.IsNullOrWhiteSpace(SearchText) && SearchResultFeeds != null && SearchResultFeeds.Count == SearchLenght && !IsSearching);

            // Going left from Offset 100 gives 0, and the Offset setter clamps a negative result
            // to 0.
            SearchLeftCommand = new AsyncDelegateCommand(() =>
            {
                Offset -= SearchLenght;
                Search();
            }, () => !string.IsNullOrWhiteSpace(SearchText) && SearchResultFeeds != null && Offset > 1 && !IsSearching);
        }
        /// <summary>
        /// The timer is stopped for the duration of the tick so a slow service call can't overlap
        /// the next tick; it is restarted at the end even after a failure.
        /// </summary>
        private void feedUpdateTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (feedUpdateTimer != null)
            {
                feedUpdateTimer.Stop();                
            }
            if (feedChannel != null)
            {
                try
                {
                    // Asks only for items newer than lastLprId; with a null feedChannel (feed init
                    // failed) the tick does nothing.
                    var lprDataFeedInfos = feedChannel.GetLprFeedItems(lastLprId);
                    if (lprDataFeedInfos != null && lprDataFeedInfos.Any())
                    {
                        try
                        {
                            // Errors while showing the batch are swallowed so lastLprId still
                            // advances and the same items are not requested again.
                            OnLprFeedReceived(lprDataFeedInfos);
                        }
                        catch {}
                        // Advances to the Id of the last element of the returned batch, as it came
                        // from the service and before nulls are filtered out.
                        lastLprId = lprDataFeedInfos.Last().Id;
                    }
                    // A successful poll marks the feed as working again after an earlier failure.
                    if (!IsFeedInitialized)
                    {
                        IsFeedInitialized = true;
                    }                    
                }
                catch(Exception)
                {
                    // Marks the feed as down and swaps in a new channel only when the old one is
                    // faulted; the next successful tick sets the flag back.
                    IsFeedInitialized = false;
                    feedChannel = RenewIfFaulted(feedChannel);
                }
            }            
            if (feedUpdateTimer != null)
            {
                feedUpdateTimer.Start();
            }
        }
        public Dictionary<string, string> AllCameras
        {
            get { return allCameras; }
            private set
            {
                allCameras = value;
                OnPropertyChanged("AllCameras");
            }
        }

        public DateTime EndSearchDate
        {
            get { return endSearchDate; }
            set
            {
                endSearchDate = value;
                OnPropertyChanged("EndSearchDate");
            }
        }

        public ObservableCollection<LprDataFeedInfo> Feeds { get; private set; }

        public bool IsSearching
        {
            get { return isSearching; }
            set
            {
                isSearching = value;
                OnPropertyChanged("IsSearching");
            }
        }

        public int Lenght
        {
            get { return lenght; }
            set
            {
                lenght = value;
                OnPropertyChanged("Lenght");
            }
        }

        public int Offset
        {
            get { return offset; }
            set
            {
                // Negative offsets become 0, so paging left never asks for a negative start row.
                if (value < 0)
                    offset = 0;
                else
                    offset = value;
                OnPropertyChanged("Offset");
            }
        }

        public AsyncDelegateCommand SearchCommand { get; private set; }
        public AsyncDelegateCommand SearchLeftCommand { get; private set; }

        public ObservableCollection<LprDataFeedInfo> SearchResultFeeds
        {
            get { return searchResultFeeds; }
            private set
            {
                searchResultFeeds = value;
                OnPropertyChanged("SearchResultFeeds");
                // Replacing the result list always clears the selected search row.
                SelectedSearchFeedInfo = null;
            }
        }

        public AsyncDelegateCommand SearchRightCommand { get; private set; }

        public string SearchText
        {
            get { return searchText; }
            set
            {
                searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        public bool IsFeedInitialized
        {
            get { return isFeedInitialized; }
            set
            {
                isFeedInitialized = value;
                OnPropertyChanged("IsFeedInitialized");
            }
        }

        public bool IsSearchInitialized
        {
            get { return isSearchInitialized; }
            set
            {
                isSearchInitialized = value;
                OnPropertyChanged("IsSearchInitialized");
            }
        }

        public LprDataFeedInfo SelectedFeedInfo
        {
            get { return selectedFeedInfo; }
            set
            {
                if (Equals(value, selectedFeedInfo))
                    return;

                selectedFeedInfo = value;
                OnPropertyChanged("SelectedFeedInfo");
            }
        }

        public KeyValuePair<string, string> SelectedSearchCamera
        {
            get { return selectedSearchCamera; }
            set
            {
                selectedSearchCamera = value;
                OnPropertyChanged("SelectedSearchCamera");
            }
        }

        public LprDataFeedInfo SelectedSearchFeedInfo
        {
            get { return selectedSearchFeedInfo; }
            set
            {
                if (Equals(value, selectedSearchFeedInfo))
                    return;

                selectedSearchFeedInfo = value;
                OnPropertyChanged("SelectedSearchFeedInfo");
            }
        }

        public DateTime StartSearchDate
        {
            get { return startSearchDate; }
            set
            {
                startSearchDate = value;
                OnPropertyChanged("StartSearchDate");
            }
        }

        public bool UseAdditionalSearchParameters
        {
            get { return useAdditionalSearchParameters; }
            set
            {
                useAdditionalSearchParameters = value;
                OnPropertyChanged("UseAdditionalSearchParameters");
            }
        }

        /// <summary>
        /// Unsubscribes and stops everything Init started, so Init can call it first without
        /// doubling handlers or leaking channels. Channels are closed only when Opened and aborted
        /// in any other state, because Close on a faulted WCF channel throws.
        /// </summary>
        public void DeInit()
        {
            if(feedUpdateTimer != null)
            {
                feedUpdateTimer.Elapsed -= feedUpdateTimerElapsed;
                feedUpdateTimer.Stop();
            }
            if (feedReceiver != null)
            {
                feedReceiver.StatusReceived -= FeedReceiverStatusReceived;
                feedReceiver.Dispose();                
            }
            if (channel != null)
            {
                var commObject = (ICommunicationObject)channel;
                if (commObject.State == CommunicationState.Opened)
                    commObject.Close();
                else
                    commObject.Abort();
            }
            if (feedChannel != null)
            {
                var commObject = (ICommunicationObject)feedChannel;
                if (commObject.State == CommunicationState.Opened)
                    commObject.Close();
                else
                    commObject.Abort();
            }
            // Clearing both fields makes a later timer tick skip the poll.
            feedChannel = null;
            channel = null; 
        }

        /// <summary>
        /// Each of the three subsystems is started in its own try block, so one failure shows a
        /// message without stopping the others; the timer starts in every case, and only an error
        /// outside those blocks is shown and rethrown.
        /// </summary>
        public void Init()
        {
            var now = DateTime.Now;
            var oneMonthEarlier = DateTime.Now.AddMonths(-1);
            // Default search range runs from midnight one month ago to 23:59:59 today.
            StartSearchDate = new DateTime(oneMonthEarlier.Year, oneMonthEarlier.Month, oneMonthEarlier.Day, 0, 0, 0);
            EndSearchDate = new DateTime(now.Year, now.Month, now.Day, 23, 59, 59, DateTimeKind.Local);
            try
            {
                DeInit();
                try
                {
                    InitStatusReceiver();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Cannot Init ELDANIX Status receiver\n\r" + ex.GetAllMessages(), "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    InitFeed();
                    IsFeedInitialized = true;
                }
                catch (Exception ex)
                {
                    IsFeedInitialized = false;
                    MessageBox.Show("Cannot Init ELDANIX Feed service\n\r" + ex.GetAllMessages(), "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                try
                {
                    InitSearch();
                    IsSearchInitialized = true;
                }
                catch (Exception ex)
                {
                    IsSearchInitialized = false;
                    MessageBox.Show("Cannot Init ELDANIX Search service\n\r" + ex.GetAllMessages(), "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                
                // Attached only after DeInit has detached any earlier subscription, so there is
                // one handler per Init.
                feedUpdateTimer.Elapsed += feedUpdateTimerElapsed;
                feedUpdateTimer.Start();
            }
            catch (Exception e)
            {
                MessageBox.Show("Cannot Init ELDANIX LPR Plugin\n\r" + e.Message, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error);
                throw;
            }
        }

        private void InitStatusReceiver()
        {
            feedReceiver = objectsFactory.GetObject<FeedReceiver>();
            feedReceiver.StatusReceived += FeedReceiverStatusReceived;
        }

        private void InitFeed()
        {
            feedChannel = clientChannelsFactory.CreateDataRetrieveServiceChannel();
        }

        /// <summary>
        /// Returns the same channel unless it is faulted; a faulted channel is aborted and replaced
        /// by a new one from the factory.
        /// </summary>
        private IDataRetrieveService RenewIfFaulted(IDataRetrieveService current)
        {
            var commObject = (ICommunicationObject)current;
            if (commObject.State != CommunicationState.Faulted)
                return current;
            commObject.Abort();
            return clientChannelsFactory.CreateDataRetrieveServiceChannel();
        }

        /// <summary>
        /// Builds the camera choices with a first entry "na"/"All" as the default selection,
        /// followed by every camera keyed by its object id string; ToDictionary throws on a
        /// duplicate id, and Add throws if any id equals "na".
        /// </summary>
        private void InitSearch()
        {
            channel = clientChannelsFactory.CreateDataRetrieveServiceChannel();
            AllCameras = new Dictionary<string, string>();

            AllCameras.Add("na", "All");
            SelectedSearchCamera = AllCameras.ElementAt(0);
            MilestoneUtils.GetCameras().ToDictionary(item => item.FQID.ObjectId.ToString(), item => item.Name).ToList().ForEach(item => AllCameras.Add(item.Key, item.Value));
        }

        /// <summary>
        /// Warns only when the reported free space is between 0 and the threshold inclusive, and at
        /// most once per 60 minutes; the check runs on the event's thread and the message box is
        /// shown on the UI thread.
        /// </summary>
        private void FeedReceiverStatusReceived(object sender, StatusReceivedEventArgs e)
        {
            if (e.Status.DiskFreeSpace >= 0 && e.Status.DiskFreeSpace <= warningWhenLimitRaised)
            {
                if ((DateTime.Now - lastShowWarning).TotalMinutes > 60)
                {
                    lastShowWarning = DateTime.Now;                    
                    InvokeInUIThread(() =>
                    {
                        ActivateWindow();
                        MessageBox.Show(string.Format("Archive server is running out of disk space. The available space is: {0} GB. Please clean the Milestone Main server disk storage in order to accept new LPR data", e.Status.DiskFreeSpace / 1024), "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    });                    
                }                
            }
        }

        /// <summary>
        /// Null items are dropped before image loading is attached. Inserting each item at index 0
        /// puts the batch in reverse order at the top, so the last item received ends up first in
        /// Feeds.
        /// </summary>
        private void OnLprFeedReceived(IEnumerable<LprDataFeedInfo> lprDataFeedInfos)
        {
            var lprDataFeedInfosNotNull = lprDataFeedInfos.Where(item => item != null).ToList();

            lprDataFeedInfosNotNull.ForEach(item => ImageLazyLoader.AttachImageLazyLoading(item, channel));

            RunFromMainThread(() =>
            {
                lprDataFeedInfosNotNull.ForEach(item => Feeds.Insert(0, item));
            });
        }

        /// <summary>
        /// Setting Topmost true and then false lifts the main window above other windows without
        /// leaving it always on top; without a main window nothing happens.
        /// </summary>
        private void ActivateWindow()
        {
            Window window = Application.Current.MainWindow;
            if (window == null)
                return;

            window.Activate();
            window.Topmost = true;
            window.Topmost = false;
            window.Focus();
        }

        /// <summary>
        /// Runs one page of the search on the search channel, with IsSearching set for the whole
        /// call so every search command is disabled until it ends.
        /// </summary>
        private void Search()
        {
            try
            {
                IsSearching = true;
                
                SelectedSearchFeedInfo = null;
                // Clearing results first keeps an old page from showing if the call fails.
                SearchResultFeeds = null;

                var start = StartSearchDate.ToUtcBeginningOfDay();
                var end = EndSearchDate.ToUtcEndOfDay();
                // The "All" entry becomes an empty camera id, which the service receives as no
                // camera filter.
                var camId = SelectedSearchCamera.Key == "na" ? string.Empty : SelectedSearchCamera.Key;

                // With extra parameters off, the date range widens to the full SQL datetime range
                // and the camera filter is dropped.
                if (!UseAdditionalSearchParameters)
                {
                    start = SqlDateTime.MinValue.Value;
                    end = SqlDateTime.MaxValue.Value;
                    camId = string.Empty;
                }

                var lprDataFeedInfos = channel.SearchLprs(SearchText, start.ToUniversalTime(), end.ToUniversalTime(), camId, Offset, SearchLenght);

                var lprCollection = lprDataFeedInfos.ToList();
                lprCollection.ForEach(item => ImageLazyLoader.AttachImageLazyLoading(item, channel));

                // For example, Offset 200 with 37 rows returned gives 237.
                Lenght = Offset + lprDataFeedInfos.Length;
                SearchResultFeeds = new ObservableCollection<LprDataFeedInfo>(lprDataFeedInfos);
            }
            catch (ProtocolException e)
            {
                ActivateWindow();
                MessageBox.Show("Cannot search for LPRs\n\r" + e.GetMessage(), "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            catch (Exception e)
            {
                // Only non-protocol errors lead to a channel check; a faulted search channel is
                // replaced before the next search.
                channel = RenewIfFaulted(channel);
                ActivateWindow();
                MessageBox.Show("Cannot search for LPRs. There is a problem with connecting to Event Server\n\r" + e.Message, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            finally
            {
                // Always runs, so the search commands become usable again after an error.
                IsSearching = false;
            }
        }
    }
}
