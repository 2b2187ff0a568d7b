/*
 * Stand-in for SQL Server Compact's transaction: the SQLite transaction of its connection, given
 * back under the connection that began it. Inside an ambient transaction it is a nested one that
 * the ambient transaction commits.
 */
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeTransaction : DbTransaction
    {
        readonly SqlCeConnection connection;
        readonly SqliteTransaction inner;

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            this.connection = connection;
            this.inner = inner;
        }

        public override IsolationLevel IsolationLevel
        {
            get { return inner.IsolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override void Commit()
        {
            inner.Commit();
        }

        public override void Rollback()
        {
            inner.Rollback();
        }
    }
}
