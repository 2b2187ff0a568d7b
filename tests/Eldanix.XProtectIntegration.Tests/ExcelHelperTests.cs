/*
 * Round-trips the fixture's master data through ExcelHelper's export and import, and checks that
 * the import refuses broken sheets. Edited exports the data, lets a test change the workbook
 * through EPPlus, and returns the saved bytes as a fresh stream starting at position 0.
 */
using System;
using System.IO;
using System.Linq;
using Eldanix.XProtectIntegration.EventServerPlugin;
using OfficeOpenXml;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    public class ExcelHelperTests
    {
        static Stream Edited(Action<ExcelWorkbook> edit)
        {
            using (var exported = ExcelHelper.MasterDataToStream(ServerFixture.MasterData()))
            using (var package = new ExcelPackage(exported))
            {
                edit(package.Workbook);
                // The bytes are taken before the package and the exported stream are disposed.
                return new MemoryStream(package.GetAsByteArray());
            }
        }

        [Fact]
        public void ExportedSheetsReadBackWithModelsUnderTheirMakes()
        {
            var masterData = ExcelHelper.MasterDataFromStream(Edited(workbook => { }));

            Assert.Equal(new[] { "Airport", "Harbour" }, masterData.Sites.Select(site => site.Name));
            Assert.Equal(new[] { 1, 2 }, masterData.Levels.Select(level => level.Id));
            var make = masterData.VehicleMakes.Single();
            Assert.Equal("Volvo", make.Name);
            Assert.Equal(new[] { "V70", "XC90" }, make.Childs.Select(model => model.Name));
        }

        /// <summary>
        /// Each row gives the page, the cells to set (null deletes the page), the new value and a
        /// fragment of the expected message. Makes are in columns A and B and models in C and D, so
        /// clearing A2:B2 leaves model 1 without a make, and setting C3 to 1 repeats model id 1. An
        /// id of 0 is refused like text.
        /// </summary>
        [Theory]
        [InlineData("Levels", null, null, "Page Levels does not exist")]
        [InlineData("Sites", "A3", "1", "contains dublicate Id")]
        [InlineData("PlateStatuses", "A2", "one", "Cannot parse Id")]
        [InlineData("VehicleColors", "A2", "0", "Cannot parse Id")]
        [InlineData("Levels", "B2", " ", "The value ca not be empty")]
        [InlineData("VehicleMakes&Models", "A2:B2", null, "There is no VehicleMakes found for model with Id=1")]
        [InlineData("VehicleMakes&Models", "C3", "1", "contains dublicate Id")]
        public void BadSheetIsRefused(string page, string cells, string value, string message)
        {
            var sheet = Edited(workbook =>
            {
                if (cells == null) workbook.Worksheets.Delete(page);
                else workbook.Worksheets[page].Cells[cells].Value = value;
            });

            // Only a fragment of the message is matched, so it must contain these strings exactly
            // as written.
            Assert.Contains(message, Assert.Throws<ArgumentException>(() => ExcelHelper.MasterDataFromStream(sheet)).Message);
        }
    }
}
