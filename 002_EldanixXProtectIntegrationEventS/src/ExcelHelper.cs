/*
 * Converts blacklist master data to and from an Excel workbook with five fixed worksheets: four
 * Id/Value lists and one sheet of vehicle makes with their models. MasterDataToStream writes each
 * sheet with a bold header row, sorted by Id. MasterDataFromStream finds each sheet by name and
 * reads it back row by row from row 2. While reading, GetAndCheckId and GetAndCheckValue reject a
 * bad cell by throwing ArgumentException with the cell's full address, and the whole load stops at
 * that cell.
 */
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    internal static class ExcelHelper
    {
        /// <summary>
        /// Both the writer and the reader use these worksheet names, so they must match;
        /// GetWorksheet throws if a workbook lacks any one of them.
        /// </summary>
        private const string SitesPage = "Sites";
        private const string LevelsPage = "Levels";
        private const string PlateStatusesPage = "PlateStatuses";
        private const string VehicleColorsPage = "VehicleColors";
        private const string VehicleMakesPage = "VehicleMakes&Models";

        /// <summary>
        /// Returns a new BlackListMasterData only if every sheet parses; otherwise the first
        /// ArgumentException propagates and no partial result is returned.
        /// </summary>
        public static BlackListMasterData MasterDataFromStream(Stream fileStream)
        {
            // Rewinds first, so a stream that was already read or written is still loaded from its
            // beginning.
            fileStream.Seek(0, SeekOrigin.Begin);
            using (ExcelPackage package = new ExcelPackage())
            {
                package.Load(fileStream);

                IdName[] sites = GetIdNames(GetWorksheet(package.Workbook, SitesPage));
                IdName[] levels = GetIdNames(GetWorksheet(package.Workbook, LevelsPage));
                IdName[] plateStatuses = GetIdNames(GetWorksheet(package.Workbook, PlateStatusesPage));
                IdName[] vehicleColors = GetIdNames(GetWorksheet(package.Workbook, VehicleColorsPage));
                IdNameWithChilds[] vehicleMakes = GetVehicleMakes(GetWorksheet(package.Workbook, VehicleMakesPage));

                return new BlackListMasterData
                {
                    Levels = levels,
                    PlateStatuses = plateStatuses,
                    Sites = sites,
                    VehicleColors = vehicleColors,
                    VehicleMakes = vehicleMakes
                };
            }
        }

        /// <summary>
        /// The returned MemoryStream is not disposed here; the caller owns it and must dispose it.
        /// </summary>
        public static Stream MasterDataToStream(BlackListMasterData masterData)
        {
            MemoryStream stream = new MemoryStream();
            using (ExcelPackage package = new ExcelPackage(stream))
            {
                FillWithIdName(package.Workbook.Worksheets.Add(SitesPage), masterData.Sites);
                FillWithIdName(package.Workbook.Worksheets.Add(LevelsPage), masterData.Levels);
                FillWithIdName(package.Workbook.Worksheets.Add(PlateStatusesPage), masterData.PlateStatuses);
                FillWithIdName(package.Workbook.Worksheets.Add(VehicleColorsPage), masterData.VehicleColors);
                FillVehicleMakes(package.Workbook.Worksheets.Add(VehicleMakesPage), masterData.VehicleMakes);

                package.Save();
            }
            // Save leaves the position at the end of the written data, so the stream is rewound
            // before the caller reads it.
            stream.Seek(0, SeekOrigin.Begin);
            return stream;
        }

        /// <summary>
        /// The make's Id and name go only on the first row of its group, and each model takes its
        /// own row in columns 3 and 4. A make with models 5 and 7 fills rows 2 and 3, with row 3's
        /// make cells left empty. GetVehicleMakes reads such an empty make cell as a continuation
        /// of the make above.
        /// </summary>
        private static void FillVehicleMakes(ExcelWorksheet worksheet, IdNameWithChilds[] data)
        {
            worksheet.Cells[1, 1].Value = "VehicleMake Id";
            worksheet.Cells[1, 2].Value = "VehicleMake";
            worksheet.Cells[1, 3].Value = "Model Id";
            worksheet.Cells[1, 4].Value = "Model";
            worksheet.Row(1).Style.Font.Bold = true;
            int row = 2;
            data
                .OrderBy(item => item.Id)
                .ToList()
                .ForEach(item =>
                    {
                        worksheet.Cells[row, 1].Value = item.Id;
                        worksheet.Cells[row, 2].Value = item.Name;
                        // A make with no models still takes exactly one row, with its model cells
                        // left blank.
                        if (item.Childs != null && item.Childs.Any())
                        {
                            item
                                .Childs
                                .OrderBy(child => child.Id)
                                .ToList()
                                .ForEach(
                                    model =>
                                        {
                                            worksheet.Cells[row, 3].Value = model.Id;
                                            worksheet.Cells[row, 4].Value = model.Name;
                                            row++;
                                        });
                        }
                        else
                        {
                            // The row is advanced here only in the no-model case; in the other
                            // branch the per-model loop advances it.
                            row++;
                        }


                    });
            worksheet.Column(1).AutoFit();
            worksheet.Column(2).AutoFit();
            worksheet.Column(3).AutoFit();
            worksheet.Column(4).AutoFit();
        }

        private static void FillWithIdName(ExcelWorksheet worksheet, IdName[] data)
        {
            worksheet.Cells[1, 1].Value = "Id";
            worksheet.Cells[1, 2].Value = "Value";
            worksheet.Row(1).Style.Font.Bold = true;
            int row = 2;
            data
                .OrderBy(item => item.Id)
                .ToList()
                .ForEach(item =>
                {
                    worksheet.Cells[row, 1].Value = item.Id;
                    worksheet.Cells[row, 2].Value = item.Name;
                    row++;
                });
            worksheet.Column(1).AutoFit();
            worksheet.Column(2).AutoFit();
        }

        /// <summary>
        /// Accepts only a whole number of at least 1 that is not already an Id in result, so Ids
        /// are unique within the list being built. For example, an empty cell becomes "" and fails
        /// to parse, and a second row with Id 3 fails the duplicate check.
        /// </summary>
        private static int GetAndCheckId(ExcelRange cell, List<IdName> result)
        {
            int id;
            string val = cell.Value == null ? "" : cell.Value.ToString();
            if (!int.TryParse(val, out id) || id < 1)
            {
                throw new ArgumentException(string.Format("Cannot parse Id value in the Cell: {0}", cell.FullAddress), "cell");
            }
            if (result.Any(item => item.Id == id))
            {
                throw new ArgumentException(string.Format("Cell {0} contains dublicate Id", cell.FullAddress), "cell");
            }

            return id;
        }

        /// <summary>
        /// Rejects empty or whitespace-only cells; any other value is returned exactly as its
        /// ToString form, without trimming.
        /// </summary>
        private static string GetAndCheckValue(ExcelRange cell)
        {
            string val = cell.Value == null ? "" : cell.Value.ToString();
            if (string.IsNullOrWhiteSpace(val))
            {
                throw new ArgumentException(string.Format("Cell {0} contains incorrect value. The value ca not be empty", cell.FullAddress), "cell");
            }
            return val;
        }

        private static IdName[] GetIdNames(ExcelWorksheet worksheet)
        {
            List<IdName> result = new List<IdName>();
            // Data rows start at row 2, under the header. With Dimension.Rows of 5, rows 2 through
            // 5 are read. A sheet with no cells has a null Dimension, which gives Range(2, 0), so
            // an empty array is returned instead of an exception.
            Enumerable
                .Range(2, (worksheet.Dimension?.Rows ?? 1) - 1)
                .ToList()
                .ForEach(row =>
                {
                    int id = GetAndCheckId(worksheet.Cells[row, 1], result);
                    string value = GetAndCheckValue(worksheet.Cells[row, 2]);
                    result.Add(new IdName
                    {
                        Id = id,
                        Name = value
                    });
                });
            return result.ToArray();
        }

        private static IdNameWithChilds[] GetVehicleMakes(ExcelWorksheet worksheet)
        {
            List<IdNameWithChilds> result = new List<IdNameWithChilds>();
            Enumerable
                .Range(2, (worksheet.Dimension?.Rows ?? 1) - 1)
                .ToList()
                .ForEach(row =>
                {
                    // The model Id is checked for duplicates only against the models already
                    // attached to the last make in result, not against every model in the sheet.
                    int modelId = GetAndCheckId(worksheet.Cells[row, 3], result.LastOrDefault() == null ? new List<IdName>() : result.LastOrDefault().Childs == null ? new List<IdName>() : result.LastOrDefault().Childs.ToList());
                    string modelValue = GetAndCheckValue(worksheet.Cells[row, 4]);
                    IdName model = new IdName
                    {
                        Id = modelId,
                        Name = modelValue
                    };
                    // If either make cell holds a value, the row starts a new make. In that case
                    // both make cells must then be valid, and the make Id must be unique among all
                    // makes.
                    if (worksheet.Cells[row, 1].Value != null || worksheet.Cells[row, 2].Value != null)
                    {
                        int vehicleMakeId = GetAndCheckId(worksheet.Cells[row, 1], result.Cast<IdName>().ToList());
                        string vehicleMakeValue = GetAndCheckValue(worksheet.Cells[row, 2]);
                        result.Add(new IdNameWithChilds()
                        {
                            Id = vehicleMakeId,
                            Name = vehicleMakeValue,
                            Childs = new[] { model }
                        });
                    }
                    else
                    {
                        // A continuation row needs a make above it; a first data row with empty
                        // make cells is rejected.
                        if (result.LastOrDefault() == null)
                        {
                            throw new ArgumentException(string.Format("There is no VehicleMakes found for model with Id={0} ({1})", modelId, modelValue), "worksheet");
                        }
                        if (result.LastOrDefault().Childs != null)
                        {
                            // The model is added to the make most recently created by a row that
                            // has make cells.
                            result.Last().Childs = result.Last().Childs.Union(new[] { model }).ToArray();
                        }
                        else
                        {
                            result.Last().Childs = new[] { model };
                        }
                    }
                });
            return result.ToArray();
        }

        /// <summary>
        /// Looks the sheet up by name and throws ArgumentException if it is absent, instead of
        /// returning null.
        /// </summary>
        private static ExcelWorksheet GetWorksheet(ExcelWorkbook workbook, string pageName)
        {
            ExcelWorksheet worksheet = workbook.Worksheets[pageName];
            if (worksheet == null)
            {
                throw new ArgumentException(string.Format("Page {0} does not exist", pageName), "pageName");
            }
            return worksheet;
        }
    }
}
