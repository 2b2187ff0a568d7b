/*
 * Builds Milestone XProtect alarms and hands each one to the platform by sending a NewAlarmCommand
 * message through EnvironmentManager. There are two entry points: licence plate reads become
 * medium-priority alarms whose source is a camera, and server problems become high-priority alarms
 * whose source is the master site. Both paths give the alarm a fresh GUID and the state 1, "New".
 */
using Eldanix.XProtectIntegration.Common;
using VideoOS.Platform;
using VideoOS.Platform.Data;
using VideoOS.Platform.Messaging;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    internal static class AlarmsProducer
    {
        /// <summary>
        /// Builds the header from the camera source and the feed data, then wraps it in a new alarm
        /// and sends it. A null cameraItem throws before anything is sent, because
        /// CreateCameraEventSource reads its FQID.
        /// </summary>
        public static void RaiseLprAlarm(Item cameraItem, LprDataFeedInfo lprDataFeedInfo) 	
        {
            EventHeader eventHeader = CreateLprEventHeader(CreateCameraEventSource(cameraItem), lprDataFeedInfo);

            Alarm alarm = new Alarm { EventHeader = eventHeader, State = 1, StateName = "New" };

            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Server.NewAlarmCommand) { Data = alarm });
        }

        /// <summary>
        /// Unlike the licence plate path, the timestamp here is the current time converted to UTC,
        /// taken when the call is made. typeText fills both Type and CustomTag, and subject fills
        /// both Message and Name.
        /// </summary>
        public static void RaiseServerAlarm(string subject, string longMessage, string typeText)
        {
            EventHeader eventHeader = new EventHeader
                                          {
                                              ID = System.Guid.NewGuid(),
                                              Class = "Eldanix",
                                              Type = typeText,
                                              Timestamp = System.DateTime.Now.ToUniversalTime(),
                                              Message = subject,
                                              Name = subject,
                                              CustomTag = typeText,
                                              Source = CreateServerEventSource(),
                                              Priority = 1,
                                              PriorityName = "High"
                                          };

            Alarm alarm = new Alarm { EventHeader = eventHeader, State = 1, StateName = "New" };
            // Only server alarms carry a description, and longMessage is used as given.
            alarm.Description = longMessage;
            // Send the new alarm to the Alarm Reposity that will forward to XProtect Smart Client.
            EnvironmentManager.Instance.SendMessage(new Message(MessageId.Server.NewAlarmCommand) { Data = alarm });
        }

        private static EventHeader CreateLprEventHeader(EventSource eventSource, LprDataFeedInfo lprDataFeedInfo)
        {
            // For example, a LpId of "ABC123" and a Message of "Blacklisted" give the subject
            // "ABC123 - Blacklisted".
            string subject = string.Format("{0} - {1}", lprDataFeedInfo.LpId, lprDataFeedInfo.Message);

            EventHeader eventHeader = new EventHeader
                                          {
                                              ID = System.Guid.NewGuid(),
                                              Class = "Eldanix",
                                              Type = lprDataFeedInfo.Type,
                                              Timestamp = lprDataFeedInfo.TimeUtc,
                                              Message = subject,  // seen in SmartClient video
                                              Name = subject,   // seeen in Alarm Manager, Description
                                              Source = eventSource,
                                              Priority = 2,
                                              PriorityName = "Medium"
                                          };

            return eventHeader;
        }

        private static EventSource CreateCameraEventSource(Item cameraItem)
        {
            // Copies the camera's identity and display name so the alarm is linked to that camera.
            return new EventSource { FQID = cameraItem.FQID, Name = cameraItem.Name };
        }

        private static EventSource CreateServerEventSource()
        {
            // alarm source is Management server that is responsible for the configuration database
            return new EventSource { FQID = EnvironmentManager.Instance.MasterSite };
        }
    }
}
