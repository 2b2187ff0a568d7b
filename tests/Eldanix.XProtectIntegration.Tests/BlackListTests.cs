/*
 * Exercises the black-list service both over HTTP, through the fixture's client, and by direct
 * calls on server.BlackList. It covers adding, updating, listing and deleting entries, the refusal
 * of a listed plate and an unknown id, and the Excel export and import of master data. Direct
 * calls are used wherever the exact status matters, because it is read from
 * WebFaultException<string>.StatusCode. Each test deletes the entries it adds, and the import test
 * re-imports the fixture's master data in finally, so the shared server stays as the other tests
 * in the collection expect it.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Web;
using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.EventServerPlugin;
using OfficeOpenXml;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    [Collection("Server")]
    public class BlackListTests
    {
        /// <summary>
        /// Placeholders: {0} site id, {1} level id, {2} model id, {3} features, already
        /// URL-escaped; the other ids stay 1. Format(Fields, 1, 1, 1, "red%20car") sends
        /// features=red%20car, which the service is expected to decode to "red car".
        /// </summary>
        const string Fields = "siteId={0}&levelId={1}&plateStatusId=1&vehicleMakeId=1&modelId={2}&vehicleColorId=1&features={3}&crimeTime=2026-11-01T10:00:00&generateAlarm=true";

        readonly ServerFixture server;

        public BlackListTests(ServerFixture server)
        {
            this.server = server;
        }

        [Fact]
        public void EntriesAreAddedUpdatedListedAndDeleted()
        {
            // The assertions rely on the fixture's master data naming site 1 Airport, site 2
            // Harbour, model 1 V70 and model 2 XC90.
            var added = ServerFixture.Read<BlackListItemInfo>(Put("BlackList/Add/?lpr=BL001&" + string.Format(Fields, 1, 1, 1, "red%20car")));
            Assert.Equal("Airport", added.Site.Name);
            Assert.Equal("V70", added.Model.Name);
            Assert.Equal("red car", added.Features);

            var updated = ServerFixture.Read<BlackListItemInfo>(Put(string.Format("BlackList/Update/?blackListId={0}&lpr=BL001&", added.Id) + string.Format(Fields, 2, 1, 2, "blue")));
            Assert.Equal(added.Id, updated.Id);
            Assert.Equal("Harbour", updated.Site.Name);
            Assert.Equal("XC90", updated.Model.Name);
            // The features are read back from storage, not from the response, to show that the
            // update was stored.
            Assert.Equal("blue", server.BlackList.GetBlackListLprById(added.Id).Features);
            Assert.Contains(ServerFixture.Read<BlackListItemInfo[]>(server.Get("BlackList/Get")), item => item.Lpr == "BL001");

            Assert.True(server.Send(HttpMethod.Delete, "BlackList/Delete/?blackListId=" + added.Id).IsSuccessStatusCode);
            Assert.DoesNotContain(ServerFixture.Read<BlackListItemInfo[]>(server.Get("BlackList/Get")), item => item.Lpr == "BL001");
        }

        [Fact]
        public void ListedPlateAndUnknownIdAreRefused()
        {
            // Seeded directly, so the HTTP Add that follows meets a plate that is already listed.
            var added = server.BlackList.InserBlackListLpr("BL002", 1, 1, 1, 1, 1, 1, null, DateTime.Now, false);

            // Over HTTP Mono answers every fault with 500; the status the service gives is its
            // exception's.
            Assert.False(server.Send(HttpMethod.Put, "BlackList/Add/?lpr=BL002&" + string.Format(Fields, 1, 1, 1, ""), new StringContent("")).IsSuccessStatusCode);
            // A listed plate must give Conflict, and an id 1000 above the one just added, which
            // the test takes to be unused, must give NotFound.
            Assert.Equal(HttpStatusCode.Conflict, Assert.Throws<WebFaultException<string>>(
                () => server.BlackList.InserBlackListLpr("BL002", 1, 1, 1, 1, 1, 1, null, DateTime.Now, false)).StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, Assert.Throws<WebFaultException<string>>(
                () => server.BlackList.UpdateBlackListLpr(added.Id + 1000, "BL003", 1, 1, 1, 1, 1, 1, null, DateTime.Now, false)).StatusCode);

            server.BlackList.DeleteBlackListLpr(added.Id);
        }

        [Fact]
        public void MasterDataIsExportedAndImported()
        {
            // Sheet order is fixed. Cells is 1-based, so [3, 4] is D3, where the second model,
            // XC90, is expected.
            var exported = server.Client.GetByteArrayAsync("BlackList/ExportMasterData").Result;
            using (var package = new ExcelPackage(new MemoryStream(exported)))
            {
                Assert.Equal(new[] { "Sites", "Levels", "PlateStatuses", "VehicleColors", "VehicleMakes&Models" }, package.Workbook.Worksheets.Select(sheet => sheet.Name));
                Assert.Equal("XC90", package.Workbook.Worksheets["VehicleMakes&Models"].Cells[3, 4].Value);
            }

            // Sites[1] is site id 2, as the check below shows. The change renames it, adds level
            // 3, and adds a new make with one model.
            var changed = ServerFixture.MasterData();
            changed.Sites[1].Name = "Port";
            changed.Levels = changed.Levels.Concat(new[] { new IdName { Id = 3, Name = "Watch" } }).ToArray();
            changed.VehicleMakes = changed.VehicleMakes.Concat(new[] { new IdNameWithChilds { Id = 2, Name = "Saab", Childs = new[] { new IdName { Id = 3, Name = "900" } } } }).ToArray();
            try
            {
                Import(changed).EnsureSuccessStatusCode();
                var masterData = ServerFixture.Read<BlackListMasterData>(server.Get("BlackList/GetMasterData"));
                Assert.Equal("Port", masterData.Sites.Single(site => site.Id == 2).Name);
                // Sorted first, because the import makes no promise about the order of levels.
                Assert.Equal(new[] { 1, 2, 3 }, masterData.Levels.Select(level => level.Id).OrderBy(id => id));
                Assert.Equal("900", masterData.VehicleMakes.Single(make => make.Name == "Saab").Childs.Single().Name);
            }
            finally
            {
                // Restores the original master data even when an assertion fails; without this,
                // the renamed site would break the Harbour checks in other tests.
                Import(ServerFixture.MasterData()).EnsureSuccessStatusCode();
            }
        }

        [Fact]
        public void ImportRefusesBadSheetsAndTheRemovalOfALevelInUse()
        {
            var duplicate = ServerFixture.MasterData();
            // Two sites now share id 1, so the import must be refused.
            duplicate.Sites[1].Id = 1;
            Assert.False(Import(duplicate).IsSuccessStatusCode);

            // The third argument is the level, so this entry uses level 2, which the sheet below
            // drops.
            var entry = server.BlackList.InserBlackListLpr("BL004", 1, 2, 1, 1, 1, 1, null, DateTime.Now, false);
            var withoutLevel = ServerFixture.MasterData();
            withoutLevel.Levels = withoutLevel.Levels.Take(1).ToArray();
            // A rename in the same sheet that is refused. Airport still being there afterwards
            // shows that the refused import changed nothing.
            withoutLevel.Sites[0].Name = "Renamed";
            using (var sheet = ExcelHelper.MasterDataToStream(withoutLevel))
            {
                Assert.Equal(HttpStatusCode.BadRequest, Assert.Throws<WebFaultException<string>>(() => server.BlackList.ImportMasterData(sheet)).StatusCode);
            }
            var masterData = server.BlackList.GetBlackListMasterData();
            Assert.Equal(2, masterData.Levels.Length);
            Assert.Equal("Airport", masterData.Sites[0].Name);

            server.BlackList.DeleteBlackListLpr(entry.Id);
        }

        /// <summary>
        /// The stream is disposed only after Send has returned its response.
        /// </summary>
        HttpResponseMessage Import(BlackListMasterData masterData)
        {
            using (var sheet = ExcelHelper.MasterDataToStream(masterData))
            {
                return server.Send(HttpMethod.Post, "BlackList/ImportMasterData", new StreamContent(sheet));
            }
        }

        /// <summary>
        /// Fails the test on any non-success status and returns the body text for
        /// ServerFixture.Read.
        /// </summary>
        string Put(string path)
        {
            var response = server.Send(HttpMethod.Put, path, new StringContent(""));
            response.EnsureSuccessStatusCode();
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
