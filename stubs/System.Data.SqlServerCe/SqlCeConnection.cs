/*
 * Stand-in for SQL Server Compact's connection (SQL Server Compact is not served and runs on
 * Windows only). It hands on to SQLite through Mono.Data.Sqlite: the Data Source of the connection
 * string is the database file, the other keys (Max Database Size and the like) are accepted and
 * left to the caller. Foreign keys are enforced, as SQL Server Compact does, and a connection
 * opened inside a TransactionScope takes part in it, as Mono.Data.Sqlite's connections do.
 */
using System.Data.Common;
using System.Transactions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        string connectionString;
        string dataSource;
        SqliteConnection inner;
        Transaction enlistedIn;

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                var builder = new DbConnectionStringBuilder { ConnectionString = value };
                object source;
                dataSource = builder.TryGetValue("Data Source", out source) ? (string)source : null;
                connectionString = value;
            }
        }

        /// <summary>
        /// The database file's path, as SQL Server Compact gives it.
        /// </summary>
        public override string Database
        {
            get { return dataSource; }
        }

        public override string DataSource
        {
            get { return dataSource; }
        }

        public override string ServerVersion
        {
            get { return inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return inner == null ? ConnectionState.Closed : inner.State; }
        }

        internal SqliteConnection Inner
        {
            get { return inner; }
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        public override void Close()
        {
            if (inner == null) return;
            inner.Dispose();
            inner = null;
        }

        public override void Open()
        {
            if (State == ConnectionState.Open) throw new InvalidOperationException("The connection is already open.");
            inner = new SqliteConnection(string.Format("Data Source={0};Version=3;Default Timeout=30;Enlist=False", dataSource));
            inner.Open();
            using (var command = new SqliteCommand("PRAGMA foreign_keys = ON;", inner))
            {
                command.ExecuteNonQuery();
            }
            if (Transaction.Current != null) EnlistTransaction(Transaction.Current);
        }

        public override void EnlistTransaction(Transaction transaction)
        {
            if (Equals(transaction, enlistedIn)) return;
            inner.EnlistTransaction(transaction);
            enlistedIn = transaction;
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(this, inner.BeginTransaction());
        }

        protected override DbCommand CreateDbCommand()
        {
            return new SqlCeCommand { Connection = this };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }
    }
}
