// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe): connection and transaction over a
// SQLite connection to the same file.
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : DbConnection
    {
        private string _connectionString = string.Empty;

        internal SqliteConnection Inner { get; private set; }

        public SqlCeConnection()
        {
        }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        /// <summary>
        /// The file named by "Data Source" in a SQL Server Compact connection string.
        /// </summary>
        internal static string DataSourceOf(string connectionString)
        {
            var builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            object value;
            if (!builder.TryGetValue("Data Source", out value))
            {
                throw new ArgumentException("No Data Source in the connection string.");
            }
            return value.ToString();
        }

        public override string ConnectionString
        {
            get { return _connectionString; }
            set { _connectionString = value ?? string.Empty; }
        }

        public override string Database
        {
            get { return string.Empty; }
        }

        public override string DataSource
        {
            get { return DataSourceOf(_connectionString); }
        }

        public override string ServerVersion
        {
            // A fixed string here; SQL Server Compact reports the version of its own engine.
            get { return "3.5.8080.0"; }
        }

        public override ConnectionState State
        {
            get { return Inner == null ? ConnectionState.Closed : Inner.State; }
        }

        public override void Open()
        {
            if (Inner != null) return;
            // A missing file is an error as with SQL Server Compact; WAL lets several contexts read
            // and write the same file at once.
            var sqlite = new SqliteConnection("Data Source=" + DataSource + ";FailIfMissing=True;Journal Mode=WAL");
            sqlite.Open();
            Inner = sqlite;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
        }

        public override void Close()
        {
            if (Inner == null) return;
            Inner.Dispose();
            Inner = null;
            OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
        }

        public override void ChangeDatabase(string databaseName)
        {
            throw new NotSupportedException();
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            // SQLite knows only these two levels.
            var level = isolationLevel == IsolationLevel.Serializable ? IsolationLevel.Serializable : IsolationLevel.ReadCommitted;
            // RepeatableRead, which SQL Server Compact also supports, runs as ReadCommitted here,
            // as does any other level except Serializable.
            return new SqlCeTransaction(this, Inner.BeginTransaction(level));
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

    public sealed class SqlCeTransaction : DbTransaction
    {
        private readonly SqlCeConnection _connection;

        internal SqliteTransaction Inner { get; private set; }

        internal SqlCeTransaction(SqlCeConnection connection, SqliteTransaction inner)
        {
            _connection = connection;
            Inner = inner;
        }

        protected override DbConnection DbConnection
        {
            get { return _connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        public override void Commit()
        {
            Inner.Commit();
        }

        public override void Rollback()
        {
            Inner.Rollback();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Inner.Dispose();
            base.Dispose(disposing);
        }
    }
}
