/*
 * Drives archiving from end to end through the shared server fixture. It seeds a black-list entry
 * and four plate reads, two of them with large images, then starts archiving and waits for its
 * finish event. It then checks four results: the old database is marked archived, both databases
 * are recorded in ArchiveInfo.xml, black-list entries keep their master data, and search and image
 * requests reach across both databases. Tests in the "Server" collection are not run in parallel
 * by xUnit, but they share the server, so the databases also hold reads posted by other tests.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Threading;
using Eldanix.XProtectIntegration.EventServerPlugin;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    [Collection("Server")]
    public class ArchiveTests
    {
        readonly ServerFixture server;

        public ArchiveTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void FullDatabaseIsArchivedAndSearchPagesAcrossBoth()
        {
            // The database that is active before archiving, which the later assertions expect to
            // have been replaced and archived.
            var full = ArchiveManager.Instance.GetActive().DatabaseName;
            // Site 2 and model 2 are checked after archiving as Harbour and XC90, so the entry's
            // master data must survive the switch of databases.
            server.BlackList.InserBlackListLpr("ARCLIST", 2, 2, 1, 1, 2, 1, "kept", DateTime.Now, true);
            var day = new DateTime(2022, 5, 1, 8, 0, 0, DateTimeKind.Utc);
            // ARC00 and ARC09 lie a year before and a year after the searched day, so no search
            // below may return them.
            server.PostLpr("ARC00", day.AddYears(-1));
            server.PostLpr("ARC01", day, ServerFixture.Jpeg(700000));
            server.PostLpr("ARC02", day.AddMinutes(1), ServerFixture.Jpeg(700000));
            server.PostLpr("ARC09", day.AddYears(1));

            // A service that was disposed takes no part in archiving.
            new FeedService(null).Dispose();

            using (var finished = new ManualResetEventSlim())
            {
                // The handler is attached before Init so that a finish raised during Init is not
                // missed. It is detached before the event is disposed, since calling Set on a
                // disposed ManualResetEventSlim throws.
                EventHandler done = (sender, args) => finished.Set();
                ArchiveManager.Instance.ArchivingFinished += done;
                ArchiveManager.Instance.Init();
                Assert.True(finished.Wait(TimeSpan.FromMinutes(1)));
                ArchiveManager.Instance.ArchivingFinished -= done;
            }

            var active = ArchiveManager.Instance.GetActive().DatabaseName;
            Assert.NotEqual(full, active);
            Assert.True(ArchiveManager.Instance.GetByName(full).IsArchived);
            var archiveInfo = File.ReadAllText(Path.Combine(ConfigurationManager.AppSettings["EldanixWorkingFolder"], "ArchiveInfo.xml"));
            Assert.Contains(full, archiveInfo);
            Assert.Contains(active, archiveInfo);
            var listed = server.BlackList.GetAllBlackListLprs().Single(item => item.Lpr == "ARCLIST");
            Assert.Equal("Harbour", listed.Site.Name);
            Assert.Equal("XC90", listed.Model.Name);

            // Reads posted after archiving are expected to go to the new active database.
            server.PostLpr("ARC03", day.AddMinutes(2));
            server.PostLpr("ARC04", day.AddMinutes(3));
            var from = day.Date;
            var to = day.Date.AddDays(1).AddSeconds(-1);
            // The numbers after the camera act as skip and take, newest first across both
            // databases. Skip 0, take 10 gives ARC04, ARC03 (active), then ARC02, ARC01 (full).
            // Skip 1, take 2 gives ARC03 and ARC02, crossing the boundary between databases. Skip
            // 3, take 2 leaves only ARC01.
            var all = server.Search("ARC*", from, to, "", 0, 10);
            Assert.Equal(new[] { "ARC04", "ARC03", "ARC02", "ARC01" }, all.Select(item => item.LpId));
            Assert.Equal(new[] { active, active, full, full }, all.Select(item => item.DatabaseName));
            Assert.Equal(new[] { "ARC03", "ARC02" }, server.Search("ARC*", from, to, "", 1, 2).Select(item => item.LpId));
            Assert.Equal(new[] { "ARC01" }, server.Search("ARC*", from, to, "", 3, 2).Select(item => item.LpId));
            // all[3] is ARC01, which sits in the archived database, so the image request names
            // that database.
            var image = server.Client.GetByteArrayAsync(string.Format("Data/GetImageData/?lprFeedId={0}&databaseName={1}", all[3].Id, full)).Result;
            Assert.Equal(ServerFixture.Jpeg(700000), image);
        }
    }
}
