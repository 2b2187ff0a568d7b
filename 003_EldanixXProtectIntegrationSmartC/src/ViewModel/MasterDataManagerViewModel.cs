/*
 * View model for importing and exporting master data as .xlsx through the black-list service. Each
 * import or export opens a new service channel, closes it on success and aborts it on failure,
 * then shows the outcome in a message box on the UI thread. Import reads from a chosen local file
 * or from the URI given to Init, which is first downloaded fully into memory. IsBusy disables all
 * three commands during an operation and also follows the server's importing flag from
 * FeedReceiver status events. Init must run before DeInit, since DeInit uses the receiver that
 * Init sets.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Windows;
using System.Windows.Forms;

using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.SmartClientPlugin.Integration;

using VideoOS.Platform;

using MessageBox = System.Windows.MessageBox;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;

namespace Eldanix.XProtectIntegration.SmartClientPlugin.ViewModel
{
    internal class MasterDataManagerViewModel : ViewModelBase
    {
        private readonly ClientChannelsFactory clientChannelsFactory;
        private readonly ObjectsFactory objectsFactory;
        /// <summary>
        /// Holds a channel only while one import or export runs; it is null between operations.
        /// </summary>
        private IBlackListService channel;
        private bool isBusy;

        private string masterDataUri;
        private FeedReceiver feedReceiver;

        public MasterDataManagerViewModel(ObjectsFactory objectsFactory)
        {
            this.objectsFactory = objectsFactory;
            clientChannelsFactory = objectsFactory.GetObject<ClientChannelsFactory>();

            ImportCommand = new AsyncDelegateCommand(() =>
            {
                IsBusy = true;
                try
                {
                    var fileDialog = new OpenFileDialog { Multiselect = false, Filter = "Excel files (*.xlsx)|*.xlsx" };
                    // The file is opened read-only and kept open until Import has finished sending
                    // it.
                    if (new DialogInvoker(fileDialog, UIControl).Invoke() == DialogResult.OK)
                        using (var fileStream = File.Open(fileDialog.FileName, FileMode.Open, System.IO.FileAccess.Read))
                        {
                            Import(fileStream);
                        }
                }
                catch (Exception e)
                {
                    InvokeInUIThread(() => MessageBox.Show(e.Message, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error));
                }
                finally
                {
                    IsBusy = false;
                }
            }, () => !IsBusy);

            ExportCommand = new AsyncDelegateCommand(() =>
            {
                IsBusy = true;
                try
                {
                    var fileDialog = new SaveFileDialog();
                    fileDialog.Filter = "Excel files (*.xlsx)|*.xlsx";
                    fileDialog.FileName = "MasterData.xlsx";
                    if (new DialogInvoker(fileDialog, UIControl).Invoke() == DialogResult.OK) Export(fileDialog.FileName);
                }
                catch (Exception e)
                {
                    InvokeInUIThread(() => MessageBox.Show(e.Message, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error));
                }
                finally
                {
                    IsBusy = false;
                }
            }, () => !IsBusy);

            ImportOnlineCommand = new AsyncDelegateCommand(() =>
            {
                IsBusy = true;
                try
                {
                    // The whole download is copied into memory before Import, so the upload does
                    // not read straight from the network stream.
                    using (var webClient = new WebClient())
                    {
                        using (var downloadStream = webClient.OpenRead(masterDataUri))
                        using (var memoryStream = ReadStream(downloadStream))
                        {
                            memoryStream.Seek(0, SeekOrigin.Begin);
                            Import(memoryStream);
                        }
                    }
                }
                catch (Exception e)
                {
                    InvokeInUIThread(() => MessageBox.Show(e.Message, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error));
                }
                finally
                {
                    IsBusy = false;
                }
            }, () => !IsBusy);
        }

        public AsyncDelegateCommand ExportCommand { get; private set; }
        public AsyncDelegateCommand ImportCommand { get; private set; }
        public AsyncDelegateCommand ImportOnlineCommand { get; private set; }

        public bool IsBusy
        {
            get { return isBusy; }
            private set
            {
                isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Throws if Init has not been called, since feedReceiver is still null.
        /// </summary>
        internal void DeInit()
        {
            feedReceiver.StatusReceived -= FeedReceiverStatusReceived;
        }
        internal void Init(string masterDataPath)
        {
            masterDataUri = masterDataPath;
            feedReceiver = objectsFactory.GetObject<FeedReceiver>();
            feedReceiver.StatusReceived += FeedReceiverStatusReceived;
        }

        /// <summary>
        /// Sets IsBusy from the server's importing flag, so the commands stay disabled while an
        /// import is running anywhere.
        /// </summary>
        private void FeedReceiverStatusReceived(object sender, StatusReceivedEventArgs e)
        {
            IsBusy = e.Status.IsImporting;
        }

        /// <summary>
        /// Copies the whole stream in 64 KiB chunks until Read returns 0 and rewinds the copy to
        /// position 0; an empty source gives an empty stream.
        /// </summary>
        private static MemoryStream ReadStream(Stream incomingStream)
        {
            var outgoingStream = new MemoryStream();
            var buffer = new byte[65536];
            var count = incomingStream.Read(buffer, 0, 65536);
            while (count > 0)
            {
                outgoingStream.Write(buffer, 0, count);
                count = incomingStream.Read(buffer, 0, 65536);
            }

            outgoingStream.Seek(0, SeekOrigin.Begin);
            return outgoingStream;
        }

        /// <summary>
        /// An existing file at path is deleted before the export is written. On success the channel
        /// is closed and cleared before returning, so the finally block finds no channel to abort;
        /// on failure the error text is built in a catch and shown after the finally block runs.
        /// </summary>
        private void Export(string path)
        {
            IsBusy = true;
            var errorMessage = "Cannot export Master Data\n\r";
            try
            {
                if (File.Exists(path)) File.Delete(path);
                channel = clientChannelsFactory.CreateBlackListServiceChannel();

                using (var exported = ReadStream(channel.ExportMasterData()))
                {
                    using (var file = File.Create(path))
                    {
                        exported.Seek(0, SeekOrigin.Begin);
                        exported.CopyTo(file);
                    }
                }

                var communicationObject = (ICommunicationObject)channel;
                if (communicationObject.State == CommunicationState.Opened)
                    communicationObject.Close();
                channel = null;

                IsBusy = false;

                InvokeInUIThread(() => MessageBox.Show("Exported to " + path, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Information));
                return;
            }
            catch (ProtocolException protocolException)
            {
                errorMessage += protocolException.GetMessage();
            }
            catch (Exception e)
            {
                errorMessage += e.Message;
            }
            finally
            {
                IsBusy = false;
                if (channel != null)
                    ((ICommunicationObject)channel).Abort();
                channel = null;
            }

            InvokeInUIThread(() => MessageBox.Show(errorMessage, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error));
        }

        /// <summary>
        /// Sends the stream to the service over a fresh channel. A protocol error adds a hint about
        /// removing records still used by the black list, while any other error appends only its
        /// message; the error box is shown after the finally block has aborted the channel.
        /// </summary>
        private void Import(Stream fileStream)
        {
            IsBusy = true;
            var errorMessage = "Cannot import new Master Data.";
            try
            {
                channel = clientChannelsFactory.CreateBlackListServiceChannel();
                channel.ImportMasterData(fileStream);
                var communicationObject = (ICommunicationObject)channel;
                if (communicationObject.State == CommunicationState.Opened)
                    communicationObject.Close();
                channel = null;
                IsBusy = false;
                InvokeInUIThread(() => MessageBox.Show("Master Data was imported", "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Information));
                return;
            }
            catch (ProtocolException protocolException)
            {
                errorMessage += " Please be sure you don't remove records that are currently in use by Black List\r\n" + protocolException.GetMessage();
            }
            catch (Exception e)
            {
                errorMessage += "\n\r" + e.Message;
            }
            finally
            {
                IsBusy = false;
                if (channel != null)
                    ((ICommunicationObject)channel).Abort();
                channel = null;
            }

            InvokeInUIThread(() => MessageBox.Show(errorMessage, "Eldanix Plugin", MessageBoxButton.OK, MessageBoxImage.Error));
        }
    }
}
