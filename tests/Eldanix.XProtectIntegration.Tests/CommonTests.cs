/*
 * Unit tests of the shared data types, with no server involved. They cover converting a BlackList
 * row to BlackListItemInfo and its change tracking, the value equality of IdName, building an
 * LprDataFeedInfo from a read and a matched entry, and the image load on first use. Row gives one
 * fully filled entry whose references all have distinct ids, so any wrong mapping shows up.
 */
using System;
using System.Collections.Generic;
using Eldanix.XProtectIntegration.Common;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    public class CommonTests
    {
        static BlackList Row()
        {
            return new BlackList
            {
                Id = 7,
                Lpr = "ABC123",
                Site = new Site { Id = 1, Name = "Airport" },
                Level = new Level { Id = 2, Name = "High" },
                PlateStatus = new PlateStatus { Id = 3, Name = "Stolen" },
                VehicleMake = new VehicleMake { Id = 4, Name = "Volvo" },
                Model = new Model { Id = 5, Name = "V70" },
                VehicleColor = new VehicleColor { Id = 6, Name = "Red" },
                Features = "dent on the door",
                CrimeTime = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                GenerateAlarm = true
            };
        }

        [Fact]
        public void ConvertedRowStartsUnchangedAndEditsMarkItChanged()
        {
            // A new item counts as changed, while one converted from a row starts unchanged;
            // converting null gives null.
            Assert.True(new BlackListItemInfo().IsChanged);
            Assert.Null((BlackListItemInfo)(BlackList)null);

            BlackListItemInfo entry = Row();
            Assert.False(entry.IsChanged);
            Assert.Equal("ABC123", entry.Lpr);
            Assert.Equal(new IdName { Id = 4, Name = "Volvo" }, entry.VehicleMake);
            Assert.Equal("V70", entry.Model.Name);
            // The UTC crime time is expected back as local time.
            Assert.Equal(new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc).ToLocalTime(), entry.CrimeTime);

            var raised = new List<string>();
            entry.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);
            // An IdName with the same id and name counts as equal, so the assignment marks nothing
            // as changed and raises no event.
            entry.Model = new IdName { Id = 5, Name = "V70" };
            Assert.False(entry.IsChanged);
            Assert.Empty(raised);

            entry.Features = "new";
            Assert.True(entry.IsChanged);
            // A real change raises Features first, then IsChanged.
            Assert.Equal(new[] { "Features", "IsChanged" }, raised);

            entry.IsChanged = false;
            // Once IsChanged is reset, assigning a property its own value must not set it again.
            entry.Level = entry.Level;
            Assert.False(entry.IsChanged);
        }

        [Fact]
        public void IdNamesAreEqualByIdNameAndExactType()
        {
            var site = new IdName { Id = 1, Name = "Airport" };
            Assert.Equal(site, new IdName { Id = 1, Name = "Airport" });
            Assert.Equal(site.GetHashCode(), new IdName { Id = 1, Name = "Airport" }.GetHashCode());
            Assert.NotEqual(site, new IdName { Id = 1, Name = "Harbour" });
            Assert.NotEqual(site, new IdName { Id = 2, Name = "Airport" });
            // The type must match exactly: an IdNameWithChilds with the same id and name is not
            // equal to an IdName.
            Assert.NotEqual<IdName>(site, new IdNameWithChilds { Id = 1, Name = "Airport" });

            var make = new VehicleMake { Id = 4, Name = "Volvo" };
            make.Model.Add(new Model { Id = 5, Name = "V70" });
            // Converting a VehicleMake turns its models into Childs.
            IdNameWithChilds withModels = make;
            Assert.Equal(new[] { new IdName { Id = 5, Name = "V70" } }, withModels.Childs);
        }

        [Fact]
        public void FeedItemTakesAlarmTextAndTypeFromTheMatchedEntry()
        {
            var read = new LprData { Id = 9, LpId = "ABC123", Lane = "2", TimeUtc = new DateTime(2026, 5, 6, 7, 8, 9) };

            // The entry's features become Message and its plate status name becomes Type; the
            // third argument supplies CameraName.
            var listed = LprDataFeedInfo.CreateFromData(read, "cam", "Gate North", Row());
            Assert.True(listed.IsInBlackList);
            Assert.Equal("dent on the door", listed.Message);
            Assert.Equal("Stolen", listed.Type);
            Assert.Equal("Gate North", listed.CameraName);
            Assert.Equal(9, listed.Id);

            // With no matched entry, the item is not listed and has neither properties nor a
            // message.
            var unlisted = LprDataFeedInfo.CreateFromData(read, null, null, null);
            Assert.False(unlisted.IsInBlackList);
            Assert.Null(unlisted.BlackListProperties);
            Assert.Null(unlisted.Message);
            Assert.Equal("2", unlisted.Lane);
        }

        [Fact]
        public void ImageIsLoadedOnceOnFirstUse()
        {
            var item = new LprDataFeedInfo();
            var loads = 0;
            // The getter is expected to run LoadImageDataAsync on the first read only; the second
            // read returns the stored bytes, and Image is raised once.
            item.LoadImageDataAsync = info => { loads++; info.Image = new byte[] { 1 }; };
            var raised = new List<string>();
            item.PropertyChanged += (sender, args) => raised.Add(args.PropertyName);

            Assert.Equal(new byte[] { 1 }, item.Image);
            Assert.Equal(new byte[] { 1 }, item.Image);
            Assert.Equal(1, loads);
            Assert.Equal(new[] { "Image" }, raised);
            Assert.Null(item.Frame);
        }
    }
}
