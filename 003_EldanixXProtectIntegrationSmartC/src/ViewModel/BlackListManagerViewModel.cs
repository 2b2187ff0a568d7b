/*
 * Keeps an editable, observable list of black list entries in step with a remote WCF black list
 * service and with events pushed by a FeedReceiver. Init opens the channel, subscribes to
 * add/update, remove and status events and loads master data plus all entries; DeInit undoes this,
 * so Init must come first. Save, Undo and Remove act on one entry, replace a faulted channel
 * before each service call and show failures in a message box. Feed events merge server changes
 * into the same collection on the main thread, and import status events defer a full reload until
 * importing ends.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using System.Windows;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.ViewModel
{
    class BlackListManagerViewModel : ViewModelBase
    {
        private readonly ClientChannelsFactory clientChannelsFactory;
        private readonly ObjectsFactory objectsFactory;

        /// <summary>
        /// WCF proxy shared by all service calls; replaced by RenewChannelIfFaulted and closed in
        /// DeInit.
        /// </summary>
        private IBlackListService channel;
        private FeedReceiver feedReceiver;
        private bool isBusy;
        private BlackListMasterData masterData;
        private BlackListItemInfo selectedBlackListItemInfo;
        /// <summary>
        /// Set while the server reports an import, so the first non-importing status afterwards
        /// triggers exactly one full reload.
        /// </summary>
        private bool needRefresh;
        /// <summary>
        /// Holds the most recent background reload started by a status event.
        /// </summary>
        private Task task;
        private ObservableCollection<BlackListItemInfo> blackListLprs;

        public BlackListManagerViewModel(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
            clientChannelsFactory = objectsFactory.GetObject<ClientChannelsFactory>();
            
            BlackListLprs = new ObservableCollection<BlackListItemInfo>();

            // Inserts an unsaved entry (Id 0) at the top; the guard disables Add while any Id 0
            // entry exists, so there is at most one new row until it is saved and gets a server
            // Id.
            AddCommand = new DelegateCommand(_ => { BlackListLprs.Insert(0, new BlackListItemInfo()); },
                                             _ => BlackListLprs.All(item => item.Id != 0));
            
            UndoCommand = new DelegateCommand(blackLprObject =>
                                                  {
                                                      var blackLpr = (BlackListItemInfo)blackLprObject;
                                                      try
                                                      {
                                                          Undo(blackLpr);
                                                      }
                                                      catch (Exception ex)
                                                      {
                                                          // Failures are shown through InvokeInUIThread, which
                                                          // itself throws if SetUIControlForInvokingDialogs
                                                          // was never called.
                                                          InvokeInUIThread(
                                                              () =>
                                                              MessageBox.Show(
                                                                  "Cannot connect to the server for Undo operation\r\n" + ex.Message,
                                                                  "Error", MessageBoxButton.OK, MessageBoxImage.Stop));
                                                      }
                                                  },
                                              blackLprObject =>
                                              {
                                                  var blackLpr = (BlackListItemInfo)blackLprObject;
                                                  // Undo needs unsaved edits and a server Id; a new Id
                                                  // 0 row has nothing on the server to reload.
                                                  return blackLpr != null && blackLpr.IsChanged && blackLpr.Id > 0;
                                              });

            SaveCommand = new DelegateCommand(blackLprObject =>
                                                  {
                                                      var blackLpr = (BlackListItemInfo)blackLprObject;
                                                      try
                                                      {
                                                          Save(blackLpr);
                                                      }
                                                      catch (Exception ex)
                                                      {
                                                          InvokeInUIThread(
                                                              () =>
                                                              MessageBox.Show(
                                                                  "Cannot connect to the server for Save operation\r\n" + ex.Message,
                                                                  "Error", MessageBoxButton.OK, MessageBoxImage.Stop));
                                                      }
                                                  },
                                              blackLprObject =>
                                              {
                                                  var blackLpr = (BlackListItemInfo)blackLprObject;
                                                  // Save reads the Id of every lookup field, so all
                                                  // must be chosen and the Lpr text non-blank before
                                                  // the command is enabled.
                                                  return blackLpr != null
                                                         && blackLpr.IsChanged 
                                                         && blackLpr.Level != null 
                                                         && blackLpr.Model != null 
                                                         && blackLpr.PlateStatus != null
                                                         && blackLpr.Site != null 
                                                         && blackLpr.VehicleColor != null 
                                                         && blackLpr.VehicleMake != null
                                                         && !string.IsNullOrWhiteSpace(blackLpr.Lpr);
                                              });

            RemoveCommand = new DelegateCommand(blackLprObject =>
                                                    {
                                                        var blackLpr = (BlackListItemInfo)blackLprObject;
                                                        try
                                                        {
                                                            Remove(blackLpr);
                                                        }
                                                        catch (Exception ex)
                                                        {
                                                            InvokeInUIThread(
                                                                () =>
                                                                MessageBox.Show(
                                                                    "Cannot connect to the server for Remove operation\r\n" + ex.Message,
                                                                    "Error", MessageBoxButton.OK, MessageBoxImage.Stop));
                                                        }
                                                    },
                                                 blackLprObject =>
                                                     {
                                                         var blackLpr = (BlackListItemInfo)blackLprObject;
                                                         // Any entry can be removed, including unsaved rows
                                                         // that exist only locally.
                                                         return blackLpr != null;
                                                     });
        }

        public DelegateCommand AddCommand { get; private set; }

        public ObservableCollection<BlackListItemInfo> BlackListLprs
        {
            get { return blackListLprs; }
            private set
            {
                blackListLprs = value;
                OnPropertyChanged("BlackListLprs");
            }
        }

        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public BlackListMasterData MasterData
        {
            get { return masterData; }
            private set
            {
                masterData = value;
                OnPropertyChanged("MasterData");
            }
        }

        public DelegateCommand RemoveCommand { get; private set; }

        public DelegateCommand SaveCommand { get; private set; }

        public BlackListItemInfo SelectedBlackListItemInfo
        {
            get { return selectedBlackListItemInfo; }
            set
            {
                selectedBlackListItemInfo = value;
                OnPropertyChanged("SelectedBlackListItemInfo");
            }
        }

        public DelegateCommand UndoCommand { get; private set; }

        /// <summary>
        /// Needs a prior Init: feedReceiver is null before it, so the unsubscribes would throw.
        /// </summary>
        public void DeInit()
        {
            DisposeChannel(channel);
            channel = null;
            feedReceiver.BlackListWasAddedOrUpdated -= FeedReceiverBlackListWasAddedOrUpdated;
            feedReceiver.BlackListWasRemoved -= FeedReceiverBlackListWasRemoved;
            feedReceiver.StatusReceived -= FeedReceiverStatusReceived;

            // The clear runs on the dispatcher of the thread that built this object.
            RunFromMainThread(() => BlackListLprs.Clear());
        }

        private void DisposeChannel(IBlackListService channelToDispose)
        {
            if (channelToDispose != null)
            {
                var wcfChannel = (ICommunicationObject)channelToDispose;
                // Close is used only on an opened channel, because WCF throws when closing a
                // faulted one; every other state is aborted.
                if (wcfChannel.State == CommunicationState.Opened)
                {
                    wcfChannel.Close();
                }
                else
                {
                    wcfChannel.Abort();
                }
            }
        }

        private void RenewChannelIfFaulted()
        {
            // A faulted WCF channel cannot be used again, so it is discarded and a fresh one
            // created; this needs the channel set by Init.
            if (((ICommunicationObject)channel).State == CommunicationState.Faulted)
            {
                DisposeChannel(channel);
                channel = clientChannelsFactory.CreateBlackListServiceChannel();
            }
        }

        public void Init()
        {
            channel = clientChannelsFactory.CreateBlackListServiceChannel();
            feedReceiver = objectsFactory.GetObject<FeedReceiver>();
            feedReceiver.BlackListWasAddedOrUpdated += FeedReceiverBlackListWasAddedOrUpdated;
            feedReceiver.BlackListWasRemoved += FeedReceiverBlackListWasRemoved;
            feedReceiver.StatusReceived += FeedReceiverStatusReceived;
            RefreshMasterDataAndBlackLists();
        }

        /// <summary>
        /// Loads master data before the entries so RefreshBlackLpr can resolve each entry's vehicle
        /// make against it. A caller may pass another channel; null falls back to the field.
        /// </summary>
        private void RefreshMasterDataAndBlackLists(IBlackListService channelToUse = null)
        {
            RenewChannelIfFaulted();
            channelToUse = channelToUse ?? channel;

            List<BlackListItemInfo> allBlackListLprs = null;
            try
            {
                MasterData = channelToUse.GetBlackListMasterData();
                allBlackListLprs = channelToUse.GetAllBlackListLprs().ToList();
            }
            catch (ProtocolException ex)
            {
                // On failure a message is shown and the method returns, keeping the current list
                // and, if only the entry load failed, the newly set MasterData.
                InvokeInUIThread(
                    () =>
                    MessageBox.Show("Black list & MasterData refresh failed\r\n" + ex.GetMessage(), "Eldanix Plugin", 
                                    MessageBoxButton.OK, MessageBoxImage.Stop));
                return;
            }
            catch (Exception ex)
            {
                InvokeInUIThread(
                   () =>
                   MessageBox.Show("Black list & MasterData refresh failed\r\n" + ex.Message, "Eldanix Plugin", 
                                   MessageBoxButton.OK, MessageBoxImage.Stop));
                return;
            }

            // Assigning a new collection raises the BlackListLprs change notification instead of
            // changing the old collection item by item.
            BlackListLprs = new ObservableCollection<BlackListItemInfo>(allBlackListLprs);
            allBlackListLprs.ForEach(item =>
                                         {
                                             // Refreshing an item from itself swaps its
                                             // VehicleMake for the instance with the same Id in
                                             // MasterData.VehicleMakes, or null if none matches;
                                             // IsChanged is then cleared so loaded entries count
                                             // as unedited.
                                             RefreshBlackLpr(item, item);
                                             item.IsChanged = false;
                                         });
        }

        private void FeedReceiverStatusReceived(object sender, StatusReceivedEventArgs e)
        {
            // Example: an importing status sets IsBusy and needRefresh; the next non-importing
            // status clears both and starts one reload on the thread pool; later non-importing
            // statuses only keep IsBusy false.
            IsBusy = e.Status.IsImporting;
            if (!e.Status.IsImporting && needRefresh)
            {
                needRefresh = false;
                task = Task.Run(() => RefreshMasterDataAndBlackLists());
            }
            else if (e.Status.IsImporting)
            {
                needRefresh = true;
            }
        }

        private void FeedReceiverBlackListWasAddedOrUpdated(object sender, BlackListWasAddedOrUpdatedEventArgs e)
        {
            var input = e.BlackListItemInfo;
            input.IsChanged = false;
            // A known Id updates the existing entry in place, so the list keeps the same object;
            // an unknown Id adds the incoming object instead.
            var updated = BlackListLprs.FirstOrDefault(item => item.Id == input.Id);
            if (updated != null)
            {
                RunFromMainThread(() =>
                {
                    RefreshBlackLpr(updated, input);
                    updated.IsChanged = false;
                });
            }
            else
            {
                RunFromMainThread(() =>
                                      {
                                          // The incoming entry is refreshed from itself only to
                                          // resolve its VehicleMake against MasterData.
                                          RefreshBlackLpr(input, input);
                                          input.IsChanged = false;
                                          BlackListLprs.Add(input);
                                      });
            }
        }

        private void FeedReceiverBlackListWasRemoved(object sender, BlackListRemovedEventArgs e)
        {
            // An Id that is not in the list is ignored.
            var toRemove = BlackListLprs.FirstOrDefault(item => item.Id == e.BlackListId);
            if (toRemove != null)
            {
                RunFromMainThread(() => BlackListLprs.Remove(toRemove));
            }
        }

        /// <summary>
        /// Copies every field from source to target; only VehicleMake is looked up by Id in
        /// MasterData, so MasterData must be loaded and source.VehicleMake non-null, and an unknown
        /// make becomes null. Target and source may be the same object.
        /// </summary>
        private void RefreshBlackLpr(BlackListItemInfo target, BlackListItemInfo source)
        {
            target.Id = source.Id;
            target.CrimeTime = source.CrimeTime;
            target.Features = source.Features;
            target.Level = source.Level;
            target.Lpr = source.Lpr;
            target.VehicleMake = MasterData.VehicleMakes.FirstOrDefault(item => item.Id == source.VehicleMake.Id);
            target.PlateStatus = source.PlateStatus;
            target.Site = source.Site;
            target.VehicleColor = source.VehicleColor;
            target.GenerateAlarm = source.GenerateAlarm;
            target.Model = source.Model;
        }

        private void Remove(BlackListItemInfo blackLpr)
        {
            RenewChannelIfFaulted();
            // Only entries with a server Id are deleted remotely; if that call throws, the entry
            // stays in the list.
            if (blackLpr.Id > 0)
            {
                channel.DeleteBlackListLpr(blackLpr.Id);
            }
            BlackListLprs.Remove(blackLpr);
        }

        private void Save(BlackListItemInfo blackLpr)
        {
            RenewChannelIfFaulted();
            BlackListItemInfo updated;
            // A positive Id means the entry already exists on the server and is updated; otherwise
            // it is inserted.
            if (blackLpr.Id > 0)
            {
                updated = channel.UpdateBlackListLpr(blackLpr.Id, blackLpr.Lpr, blackLpr.Site.Id, blackLpr.Level.Id,
                                           blackLpr.PlateStatus.Id, blackLpr.VehicleMake.Id, blackLpr.Model.Id,
                                           blackLpr.VehicleColor.Id, blackLpr.Features, blackLpr.CrimeTime,
                                           blackLpr.GenerateAlarm);
            }
            else
            {
                updated = channel.InserBlackListLpr(blackLpr.Lpr, blackLpr.Site.Id, blackLpr.Level.Id,
                                           blackLpr.PlateStatus.Id, blackLpr.VehicleMake.Id, blackLpr.Model.Id,
                                           blackLpr.VehicleColor.Id, blackLpr.Features, blackLpr.CrimeTime,
                                           blackLpr.GenerateAlarm);
            }
            
            // Copying the returned entry back gives a new row its server Id, which lets Add run
            // again.
            RefreshBlackLpr(blackLpr, updated);
            blackLpr.IsChanged = false;
        }

        private void Undo(BlackListItemInfo blackLpr)
        {
            RenewChannelIfFaulted();
            // Reloads the stored entry by Id and overwrites the local edits with it.
            var updated = channel.GetBlackListLprById(blackLpr.Id);
            RefreshBlackLpr(blackLpr, updated);
            blackLpr.IsChanged = false;
        }
    }
}
