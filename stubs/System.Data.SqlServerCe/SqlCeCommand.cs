/*
 * Stand-in for SQL Server Compact's command. When it runs, its text is turned from SQL Server
 * Compact's SQL, as the project and LINQ to SQL write it, into SQLite's (see SqlCeDialect), and
 * its parameters are handed to a SQLite command, dates in SqlCeDialect's sortable text form.
 */
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        readonly SqlCeParameterCollection parameters = new SqlCeParameterCollection();
        SqlCeConnection connection;

        public SqlCeCommand()
        {
            CommandTimeout = 30;
        }

        public SqlCeCommand(string commandText, SqlCeConnection connection) : this()
        {
            CommandText = commandText;
            this.connection = connection;
        }

        public override string CommandText { get; set; }

        public override int CommandTimeout { get; set; }

        public override CommandType CommandType { get; set; }

        public override bool DesignTimeVisible { get; set; }

        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlCeParameterCollection Parameters
        {
            get { return parameters; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlCeConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return parameters; }
        }

        protected override DbTransaction DbTransaction { get; set; }

        public override void Cancel()
        {
        }

        public override int ExecuteNonQuery()
        {
            var command = ToSqlite();
            // A statement that SqlCeDialect drops is not run at all and gives -1, whereas SQL
            // Server Compact runs it.
            if (command == null) return -1;
            using (command)
            {
                return command.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            var command = ToSqlite();
            if (command == null) return null;
            using (command)
            {
                return command.ExecuteScalar();
            }
        }

        public override void Prepare()
        {
        }

        /// <summary>
        /// Gives a SqliteParameter in this stub, whereas SQL Server Compact's command gives a
        /// SqlCeParameter.
        /// </summary>
        protected override DbParameter CreateDbParameter()
        {
            return new SqliteParameter();
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            // For a dropped statement, this stub reads from a query that returns no rows instead
            // of running the statement.
            return new SqlCeDataReader(ToSqlite() ?? new SqliteCommand("SELECT 0 WHERE 0", connection.Inner), behavior);
        }

        /// <summary>
        /// Gives null for a statement that SQLite needs not run.
        /// </summary>
        SqliteCommand ToSqlite()
        {
            var text = SqlCeDialect.ToSqlite(CommandText);
            if (text == null) return null;
            var command = new SqliteCommand(text, connection.Inner) { CommandTimeout = CommandTimeout };
            foreach (DbParameter parameter in parameters)
            {
                // DateTime values reach SQLite as text, whereas SQL Server Compact passes them as
                // dates.
                var value = parameter.Value is DateTime ? (object)SqlCeDialect.FormatDate((DateTime)parameter.Value) : parameter.Value;
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, value ?? DBNull.Value));
            }
            return command;
        }
    }
}
