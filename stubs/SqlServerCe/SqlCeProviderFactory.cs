// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe): the provider factory that LINQ to SQL
// finds under the invariant name System.Data.SqlServerCe.3.5; the work is done by SQLite.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeProviderFactory : DbProviderFactory
    {
        public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

        public override DbConnection CreateConnection()
        {
            return new SqlCeConnection();
        }

        public override DbCommand CreateCommand()
        {
            return new SqlCeCommand();
        }

        public override DbParameter CreateParameter()
        {
            return new SqlCeParameter();
        }
    }

    /// <summary>
    /// Creates the empty database file that a connection then opens.
    /// </summary>
    public sealed class SqlCeEngine : IDisposable
    {
        private readonly string _connectionString;

        public SqlCeEngine(string connectionString)
        {
            _connectionString = connectionString;
        }

        public void CreateDatabase()
        {
            string path = SqlCeConnection.DataSourceOf(_connectionString);
            if (IO.File.Exists(path))
            {
                throw new InvalidOperationException("The database file already exists: " + path);
            }
            Mono.Data.Sqlite.SqliteConnection.CreateFile(path);
        }

        public void Dispose()
        {
        }
    }
}
