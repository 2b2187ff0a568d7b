/*
 * Turns the SQL Server Compact SQL that the project and LINQ to SQL send into SQLite's: TOP n
 * becomes a LIMIT at the end of its SELECT, OFFSET .. FETCH NEXT becomes LIMIT .. OFFSET, {ts '..'}
 * a date text, CONVERT(Int,@@IDENTITY) last_insert_rowid(). SET IDENTITY_INSERT and ALTER COLUMN
 * [Id] IDENTITY need nothing in SQLite, whose integer keys take given values and go on from the
 * highest. Dates are kept as "yyyy-MM-dd HH:mm:ss.fff" text, which compares and sorts as the dates
 * do.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
    static class SqlCeDialect
    {
        const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.CultureInvariant;
        static readonly Regex NoOp = new Regex(@"^\s*(SET\s+IDENTITY_INSERT\s+\S+\s+(ON|OFF)|ALTER\s+TABLE\s+\S+\s+ALTER\s+COLUMN\s+\S+\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\))\s*;?\s*$", Options);
        static readonly Regex Timestamp = new Regex(@"\{ts\s*'([^']*)'\s*\}", Options);
        static readonly Regex Identity = new Regex(@"CONVERT\s*\(\s*Int\s*,\s*@@IDENTITY\s*\)", Options);
        static readonly Regex OffsetFetch = new Regex(@"\bOFFSET\s+(\S+)\s+ROWS\s+FETCH\s+NEXT\s+(\S+)\s+ROWS\s+ONLY\b", Options);
        static readonly Regex Top = new Regex(@"\bSELECT(\s+DISTINCT)?\s+TOP\s*(?:\(\s*([^)\s]+)\s*\)|(\d+))", Options);

        public static string FormatDate(DateTime value)
        {
            return value.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
        }

        public static string ToSqlite(string sql)
        {
            if (NoOp.IsMatch(sql)) return null;
            sql = Timestamp.Replace(sql, match => "'" + FormatDate(DateTime.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)) + "'");
            sql = Identity.Replace(sql, "last_insert_rowid()");
            sql = OffsetFetch.Replace(sql, "LIMIT $2 OFFSET $1");
            for (var top = Top.Match(sql); top.Success; top = Top.Match(sql))
            {
                var limit = top.Groups[2].Success ? top.Groups[2].Value : top.Groups[3].Value;
                var end = EndOfSelect(sql, top.Index + top.Length);
                sql = sql.Substring(0, top.Index) + "SELECT" + top.Groups[1].Value
                      + sql.Substring(top.Index + top.Length, end - top.Index - top.Length)
                      + " LIMIT " + limit + sql.Substring(end);
            }
            return sql;
        }

        /// <summary>
        /// Where the SELECT that goes on at start ends: at the parenthesis that closes the one it
        /// stands in, at a semicolon of its own level, or at the end of the text.
        /// </summary>
        static int EndOfSelect(string sql, int start)
        {
            var depth = 0;
            var quoted = false;
            for (var i = start; i < sql.Length; i++)
            {
                var c = sql[i];
                if (c == '\'') quoted = !quoted;
                if (quoted) continue;
                if (c == '(') depth++;
                if (c == ')' && depth-- == 0) return i;
                if (c == ';' && depth == 0) return i;
            }
            return sql.Length;
        }
    }
}
