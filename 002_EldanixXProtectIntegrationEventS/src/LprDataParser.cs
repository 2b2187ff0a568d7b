/*
 * Parses a multipart LPR upload into an LprData object. ParseLpr takes the packet Id from the end
 * of the content type, reads the multipart body synchronously, and passes each named part to
 * Process. Process maps known upper-cased part names to fields and stores every other name as an
 * additional field. The part readers handle text, timestamps and raw bytes.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Eldanix.XProtectIntegration.Common;

namespace Eldanix.XProtectIntegration.EventServerPlugin
{
    public static class LprDataParser
    {
        public static LprData ParseLpr(this Stream data, string contentType)
        {
            LprData lprData = new LprData();
            // Takes the text after the last '-' in the content type; for "multipart/form-data;
            // boundary=ab-123" the packet Id becomes "123".
            string lastPart = string.Concat(contentType.Reverse().TakeWhile(item => item != '-'));
            lprData.PacketId = string.Concat(lastPart.Reverse());
            StreamContent httpContent = new StreamContent(data);
            httpContent.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
            // Blocks on the async read with Result, so the whole body is buffered in memory before
            // any part is processed.
            MultipartMemoryStreamProvider multipartMemoryStreamProvider = httpContent.ReadAsMultipartAsync().Result;
            foreach (var content in multipartMemoryStreamProvider.Contents)
            {
                string dispositionName = content.Headers.ContentDisposition.Name;
                if (!string.IsNullOrWhiteSpace(dispositionName))
                {
                    using (Stream stream = content.ReadAsStreamAsync().Result)
                    {
                        // Disposition names may arrive quoted, so the quotes are removed before
                        // matching.
                        dispositionName = dispositionName.Replace("\"", "");
                        Process(dispositionName, stream, lprData);
                    }
                }
            }
            return lprData;
        }

        static void Process(string name, Stream stream, LprData lprData)
        {
            // Matching ignores case because the name is upper-cased. If a part name appears more
            // than once, the later part overwrites the earlier value.
            switch (name.ToUpper())
            {
                case "LPID":
                    lprData.LpId = ReadAsString(stream);
                    break;
                case "LANE":
                    lprData.Lane = ReadAsString(stream);
                    break;
                case "FRAMESIZE_PIX":
                    lprData.FrameSizePix = ReadAsString(stream);
                    break;
                case "LANERECT_PIX":
                    lprData.LaneRectPix = ReadAsString(stream);
                    break;
                case "LANERECT_REL":
                    lprData.LaneRectRel = ReadAsString(stream);
                    break;
                case "PLATERECT_PIX":
                    lprData.PlateRectPix = ReadAsString(stream);
                    break;
                case "PLATERECT_REL":
                    lprData.PlateRectRel = ReadAsString(stream);
                    break;
                case "TIME_LOCAL":
                    lprData.TimeLocal = ReadAsDateTime(stream);
                    break;
                case "TIME_UTC":
                    lprData.TimeUtc = ReadAsDateTime(stream);
                    break;
                case "IMAGE":
                    lprData.Image = ReadAsByteArray(stream);
                    break;
                case "FRAME":
                    lprData.Frame = ReadAsByteArray(stream);
                    break;
                default:
                    // The original-case name is kept, and only an exact, case-sensitive "FLD_"
                    // prefix is removed.
                    lprData.LprDataAdditionalField.Add(new LprDataAdditionalField { FieldName = name.Replace("FLD_", ""), FieldValue = ReadAsString(stream) });
                    break;

            }
        }

        private static byte[] ReadAsByteArray(Stream stream)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                stream.CopyTo(memoryStream);
                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Expects text shaped like "yyyy.MM.dd HH.mm.ss:fff". The fraction is the text after the
        /// first colon, and its length chooses the format: "ss:5" uses "f", "ss:12" uses "ff", and
        /// three or more digits use "fff". Parsing uses the invariant culture and throws if the
        /// text does not match.
        /// </summary>
        private static DateTime ReadAsDateTime(Stream stream)
        {
            string text = ReadAsString(stream);
            string fraction = text.Substring(text.IndexOf(":") + 1);
            string format;
            switch (fraction.Length)
            {
                case 1:
                    format = "yyyy.MM.dd HH.mm.ss:f";
                    break;
                case 2:
                    format = "yyyy.MM.dd HH.mm.ss:ff";
                    break;
                default:
                    format = "yyyy.MM.dd HH.mm.ss:fff";
                    break;
            }
            return DateTime.ParseExact(text, format, System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string ReadAsString(Stream stream)
        {
            // Disposing the reader also disposes the part stream it was given.
            using (StreamReader reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
