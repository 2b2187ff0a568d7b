/*
 * Date helpers that relabel a value's calendar day as UTC without converting its time, and a
 * helper that copies a stream into memory.
 */
using System;
using System.IO;

namespace Eldanix.XProtectIntegration.Common
{
    public static class Extensions
    {
        /// <summary>
        /// Only the year, month and day are kept and marked UTC, with no time-zone shift: a local
        /// 22:30 becomes 00:00 UTC of that same day. It gives the same result as
        /// ToUtcBeginningOfDay.
        /// </summary>
        public static DateTime ToUtcShortDate(this DateTime source)
        {
            return new DateTime(source.Year, source.Month, source.Day,0,0,0,DateTimeKind.Utc);
        }
        public static DateTime ToUtcBeginningOfDay(this DateTime source)
        {
            return new DateTime(source.Year, source.Month, source.Day, 0, 0, 0, DateTimeKind.Utc);
        }

        public static DateTime ToUtcEndOfDay(this DateTime source)
        {
            // Ends at 23:59:59 with no fraction, so a value at 23:59:59.5 on that day compares as
            // later.
            return new DateTime(source.Year, source.Month, source.Day, 23, 59, 59, DateTimeKind.Utc);
        }

        /// <summary>
        /// Reads 65536-byte chunks until Read returns 0, then rewinds the copy so the caller can
        /// read from its start. The source is neither rewound nor closed, and the caller owns the
        /// returned stream.
        /// </summary>
        public static MemoryStream ReadStream(this Stream incomingStream)
        {
            var outgoingStream = new MemoryStream();
            var buffer = new byte[ushort.MaxValue + 1];
            var count = incomingStream.Read(buffer, 0, ushort.MaxValue + 1);
            while (count > 0)
            {
                outgoingStream.Write(buffer, 0, count);
                count = incomingStream.Read(buffer, 0, ushort.MaxValue + 1);
            }
            outgoingStream.Seek(0, SeekOrigin.Begin);
            return outgoingStream;
        }
    }
}
