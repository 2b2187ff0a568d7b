/*
 * Posts plate reads to the running server through the fixture and checks what follows from them.
 * The read is expected at the end of NotificationService.LastLprsQueue with its camera resolved,
 * and the feed and image endpoints serve it. A listed plate with an alarm prints an alarm line
 * through the stub's SendMessage. A broken post is refused without blocking the next one. Search
 * filters by wildcard, camera, date range and paging. Last() of the queue is taken as the read
 * just posted, which holds because tests in the "Server" collection are not run in parallel.
 */
using System;
using System.Linq;
using System.Net;
using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.EventServerPlugin;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    [Collection("Server")]
    public class FeedTests
    {
        readonly ServerFixture server;

        public FeedTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void PostedReadIsStoredQueuedAndServed()
        {
            var image = ServerFixture.Jpeg(64);
            Assert.Equal(HttpStatusCode.OK, server.PostLpr("FEED001", DateTime.UtcNow, image).StatusCode);

            var queued = NotificationService.LastLprsQueue.Last();
            Assert.Equal("FEED001", queued.LpId);
            Assert.Equal("Gate North", queued.CameraName);
            Assert.Equal(ServerFixture.CameraId, queued.MilestoneCameraId);
            Assert.False(queued.IsInBlackList);

            // The feed gives the reads after the given id, so Id - 1 includes this read.
            var feed = server.Get("Data/LprFeed/?lprFeedId=" + (queued.Id - 1));
            Assert.Contains("<LpId>FEED001</LpId>", feed);
            // The stored image is found by the queued item's id together with its database name.
            var stored = server.Client.GetByteArrayAsync(string.Format("Data/GetImageData/?lprFeedId={0}&databaseName={1}", queued.Id, queued.DatabaseName)).Result;
            Assert.Equal(image, stored);
        }

        [Fact]
        public void ListedPlateWithAlarmSeenByKnownCameraRaisesAlarm()
        {
            server.BlackList.InserBlackListLpr("ALARM01", 1, 1, 1, 1, 1, 1, "black van", DateTime.Now, true);

            // The plate is listed in capitals but read in lower case, so the match is expected to
            // ignore case. The alarm message is expected to be the plate as read, followed by the
            // entry's features.
            var output = ServerFixture.ConsoleDuring(() => server.PostLpr("alarm01", DateTime.UtcNow), 5000);

            Assert.Contains("ALARM source=Gate North; type=Stolen; message=alarm01 - black van", output);
            var queued = NotificationService.LastLprsQueue.Last();
            Assert.True(queued.IsInBlackList);
            Assert.Equal("ALARM01", queued.BlackListProperties.Lpr);
        }

        [Fact]
        public void ReadThatCannotBeStoredIsRefusedAndTheNextOneIsStored()
        {
            // Only the LPID part is sent, so the read cannot be stored; the next, complete read
            // must still be stored.
            var incomplete = new System.Net.Http.MultipartFormDataContent("----LprBoundary-incomplete");
            incomplete.Add(new System.Net.Http.StringContent("BAD001"), "LPID");
            Assert.False(server.Client.PostAsync("lpr/Add", incomplete).Result.IsSuccessStatusCode);

            Assert.Equal(HttpStatusCode.OK, server.PostLpr("GOOD001", DateTime.UtcNow).StatusCode);
            Assert.Equal("GOOD001", NotificationService.LastLprsQueue.Last().LpId);
        }

        [Fact]
        public void FeedGivesTheReadsAfterTheGivenOneAmongTheLastFifty()
        {
            server.PostLpr("FEED101", DateTime.UtcNow);
            server.PostLpr("FEED102", DateTime.UtcNow);
            var last = NotificationService.LastLprsQueue.Last();

            // After FEED101's id only FEED102 remains. An id of 0 and an id beyond the newest are
            // both expected to return the recent reads, FEED101 included.
            var after = server.Get("Data/LprFeed/?lprFeedId=" + (last.Id - 1));
            Assert.DoesNotContain("FEED101", after);
            Assert.Contains("FEED102", after);
            Assert.Contains("FEED101", server.Get("Data/LprFeed/?lprFeedId=0"));
            Assert.Contains("FEED101", server.Get("Data/LprFeed/?lprFeedId=999999"));
        }

        [Fact]
        public void SearchFindsByWildcardCameraAndDatesAndPages()
        {
            var day = new DateTime(2021, 3, 10, 12, 0, 0, DateTimeKind.Utc);
            server.PostLpr("SRCH01", day);
            server.PostLpr("SRCH02", day.AddHours(1));
            // SRCH03 comes a day later and from another camera, so the end date or the camera
            // filter each drop it.
            server.PostLpr("SRCH03", day.AddDays(1), cameraId: "6f1f2c1e-8a0b-4a34-9a8e-0c1d2e3f4a99");

            // Parameters are pattern, from, to, camera, skip and take, with the newest first. Skip
            // 1, take 1 gives SRCH02. An exact plate in lower case still finds SRCH01, and a blank
            // pattern finds nothing.
            var all = server.Search("SRCH*", day.Date, day.Date.AddDays(2), "", 0, 10);
            Assert.Equal(new[] { "SRCH03", "SRCH02", "SRCH01" }, all.Select(item => item.LpId));
            Assert.Equal(new[] { "SRCH02", "SRCH01" }, server.Search("SRCH*", day.Date, day.Date.AddDays(1).AddSeconds(-1), "", 0, 10).Select(item => item.LpId));
            Assert.Equal(new[] { "SRCH02", "SRCH01" }, server.Search("SRCH*", day.Date, day.Date.AddDays(2), ServerFixture.CameraId, 0, 10).Select(item => item.LpId));
            Assert.Equal(new[] { "SRCH02" }, server.Search("SRCH*", day.Date, day.Date.AddDays(2), "", 1, 1).Select(item => item.LpId));
            Assert.Equal(new[] { "SRCH01" }, server.Search("srch01", day.Date, day.Date.AddDays(2), "", 0, 10).Select(item => item.LpId));
            Assert.Empty(server.Search(" ", day.Date, day.Date.AddDays(2), "", 0, 10));
        }
    }
}
