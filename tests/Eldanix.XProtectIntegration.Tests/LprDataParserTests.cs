/*
 * Tests for the multipart LPR parser. Each test builds a camera-style form with Parse and runs it
 * through the ParseLpr extension on the raw stream. The tests check the named fields, the image
 * part, the extra fields and how the date and time text becomes a DateTime.
 */
using System;
using System.Linq;
using System.Net.Http;
using Eldanix.XProtectIntegration.Common;
using Eldanix.XProtectIntegration.EventServerPlugin;
using Xunit;

namespace Eldanix.XProtectIntegration.Tests
{
    public class LprDataParserTests
    {
        /// <summary>
        /// Builds a fixed form in which only the two time fields vary, then blocks on the
        /// serialized stream. The Content-Type is passed separately because ParseLpr needs the same
        /// boundary to split the parts.
        /// </summary>
        static LprData Parse(string timeUtc, string timeLocal)
        {
            const string boundary = "----LprCamera-7d91a4";
            var content = new MultipartFormDataContent(boundary);
            content.Add(new StringContent("ABC123"), "LPID");
            content.Add(new StringContent("2"), "lane");
            content.Add(new StringContent(timeUtc), "TIME_UTC");
            content.Add(new StringContent(timeLocal), "TIME_LOCAL");
            content.Add(new StringContent("10,20,110,50"), "PLATERECT_PIX");
            content.Add(new StringContent("6f1f2c1e-8a0b-4a34-9a8e-0c1d2e3f4a01"), "FLD_milestonecamera");
            content.Add(new StringContent("blue"), "COLOR");
            content.Add(new ByteArrayContent(new byte[] { 0xFF, 0xD8, 1 }), "IMAGE", "plate.jpg");
            // The header is rebuilt from the same boundary constant, so the parser splits on
            // exactly what MultipartFormDataContent wrote.
            return content.ReadAsStreamAsync().Result.ParseLpr("multipart/form-data; boundary=" + boundary);
        }

        [Fact]
        public void FieldsImageAndAdditionalFieldsAreRead()
        {
            var data = Parse("2026.12.18 10.11.12:345", "2026.12.18 11.11.12:345");

            // The packet id is expected to come from the boundary: "----LprCamera-7d91a4" must
            // yield "7d91a4".
            Assert.Equal("7d91a4", data.PacketId);
            Assert.Equal("ABC123", data.LpId);
            // The form names this field "lane" in lower case, so Lane being "2" also checks that
            // field names match regardless of case.
            Assert.Equal("2", data.Lane);
            Assert.Equal("10,20,110,50", data.PlateRectPix);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 1 }, data.Image.ToArray());
            // No FRAME part was added, so Frame must stay null rather than become an empty image.
            Assert.Null(data.Frame);
            // The extra fields keep form order, and the FLD_ prefix is stripped:
            // "FLD_milestonecamera" is listed as "milestonecamera". The known fields, such as
            // TIME_UTC and PLATERECT_PIX, are not repeated among them.
            Assert.Equal(new[] { "milestonecamera=6f1f2c1e-8a0b-4a34-9a8e-0c1d2e3f4a01", "COLOR=blue" },
                data.LprDataAdditionalField.Select(field => field.FieldName + "=" + field.FieldValue));
        }

        /// <summary>
        /// The digits after the colon are a decimal fraction of a second, not a count of
        /// milliseconds. For example, ":5" is 0.5 s = 500 ms, ":05" is 50 ms and ":005" is 5 ms.
        /// </summary>
        [Theory]
        [InlineData("2026.12.18 10.11.12:5", 500)]
        [InlineData("2026.12.18 10.11.12:05", 50)]
        [InlineData("2026.12.18 10.11.12:005", 5)]
        public void TimesTakeOneToThreeDigitsOfFraction(string time, int milliseconds)
        {
            var data = Parse(time, time);

            Assert.Equal(new DateTime(2026, 12, 18, 10, 11, 12, milliseconds), data.TimeUtc);
            Assert.Equal(data.TimeUtc, data.TimeLocal);
        }

        [Fact]
        public void BadTimeIsRefused()
        {
            // The date uses hyphens and colons instead of dots, so it must fail. ThrowsAny also
            // accepts subclasses of FormatException.
            Assert.ThrowsAny<FormatException>(() => Parse("2026-12-18 10:11:12", "2026.12.18 10.11.12:5"));
        }
    }
}
