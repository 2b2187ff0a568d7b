/*
 * Accepts license-plate-recognition posts on a web endpoint, parses each body according to its
 * content type, and stores it through the shared data context. It then reloads the stored row,
 * builds a feed from it and passes that to the notification service. If parsing or storing fails,
 * the context is rebuilt and the caller gets an error.
 */
using System;
using System.Data.Linq;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    /// <summary>
    /// One shared instance handles one call at a time, so the shared data context is never used by
    /// two requests at once.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single,
        ConcurrencyMode = ConcurrencyMode.Single)]
    internal class FeedService : EldanixServiceBase, IServerFeedService
    {
        public FeedService(NotificationService service) : base(service)
        {
        }

        public void PostLpr(Stream lprStream)
        {
            WaitArchiving.WaitOne();
            LprDataFeedInfo lprDataFeedInfo = null;
            try
            {
                LprData lprData;
                using (MemoryStream lprMemoryStream = lprStream.ReadStream())
                {
                    lprData = LprDataParser.ParseLpr(lprMemoryStream, WebOperationContext.Current.IncomingRequest.ContentType);
                }
                WaitArchiving.WaitOne();

                try
                {
                    InsertNewLpr(lprData);
                }
                catch (Exception e)
                {
                    Logger.LogInfo("Cannot insert new Lpr\n\r " + e.Message + "\n\r Trying second time...");
                    // The insert is retried once, half a second later; a second failure goes to
                    // the outer handler.
                    Thread.Sleep(TimeSpan.FromSeconds(0.5));
                    InsertNewLpr(lprData);
                }

                try
                {
                    // Overwrites lprData with the values now in the database, so the feed reflects
                    // what was stored.
                    DataContext.Refresh(RefreshMode.OverwriteCurrentValues, lprData);
                    lprDataFeedInfo = CreateFeedFromData(lprData, Path.GetFileName(DataContext.Connection.Database), DataContext);
                    NotificationService.OnNewLpr(lprDataFeedInfo);
                }
                catch (Exception e)
                {
                    // A failed notification is only logged: the read stays stored and the caller
                    // gets no fault.
                    Logger.LogError("Cannot Notify about new Lpr", e);
                }
                
            }
            catch (Exception e)
            {
                Logger.LogError("Cannot accept new Lpr", e);
                // A read that could not be stored must not stay pending in the context for the next one.
                DisposeDataContext();
                InitDataContext();
                // Reports the failure to the caller as HTTP 400 with the exception message.
                throw new WebFaultException<string>(e.Message, System.Net.HttpStatusCode.BadRequest);
            }
        }

       
        /// <summary>
        /// SubmitChanges submits every pending change in the shared context, not just this insert.
        /// </summary>
        private void InsertNewLpr(LprData lprData)
        {
            DataContext.LprData.InsertOnSubmit(lprData);
            DataContext.SubmitChanges();
        }
    }
}
