/*
 * Tests for NotificationService's shared feed of recent reads and for the conditions under which a
 * listed plate is turned into an alarm. Output written to the console is captured to check which
 * path each read took.
 */
using System;
using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.EventServerPlugin;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    /// <summary>
    /// Joins the Server collection so that ServerFixture has started the plug-in before these
    /// services run.
    /// </summary>
    [Collection("Server")]
    public class NotificationServiceTests
    {
        [Fact]
        public void FeedKeepsTheLastFiftyReads()
        {
            using (var notifications = new NotificationService())
            {
                var first = new LprDataFeedInfo { LpId = "QUEUE00" };
                notifications.OnNewLpr(first).Wait();
                // The first read is followed by 50 more, so it must fall out of a 50-entry queue
                // whatever earlier tests left in this static queue.
                for (var i = 1; i <= 50; i++) notifications.OnNewLpr(new LprDataFeedInfo { LpId = "QUEUE" + i }).Wait();

                Assert.Equal(50, NotificationService.LastLprsQueue.Count);
                Assert.DoesNotContain(first, NotificationService.LastLprsQueue);
            }
        }

        [Fact]
        public void AlarmNeedsGenerateAlarmAndACameraTheHostKnows()
        {
            using (var notifications = new NotificationService())
            {
                // A wait of 0 captures only what is written while the three awaited calls run.
                var output = ServerFixture.ConsoleDuring(() =>
                {
                    // There are three ways to miss an alarm. The known camera has GenerateAlarm
                    // off, the second id is not a camera the host knows, and the last read has no
                    // camera at all.
                    notifications.OnNewLpr(Listed(ServerFixture.CameraId, false)).Wait();
                    notifications.OnNewLpr(Listed("6f1f2c1e-8a0b-4a34-9a8e-0c1d2e3f4a99", true)).Wait();
                    notifications.OnNewLpr(Listed(null, true)).Wait();
                }, 0);

                Assert.DoesNotContain("ALARM", output);
                Assert.Contains("Camera is no longer exist", output);
                Assert.Contains("There is no attached Milestone Camera", output);
            }
        }

        /// <summary>
        /// Wraps a bare read of plate NOTIFY1 in a feed entry with a matching blacklist item, so
        /// only the camera and GenerateAlarm decide the outcome.
        /// </summary>
        static LprDataFeedInfo Listed(string cameraId, bool generateAlarm)
        {
            var entry = new BlackListItemInfo { Lpr = "NOTIFY1", GenerateAlarm = generateAlarm };
            return LprDataFeedInfo.CreateFromData(new LprData { LpId = "NOTIFY1" }, cameraId, null, entry);
        }
    }
}
