// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe): command and parameters. The
// statements that LINQ to SQL sends and SQLite refuses are rewritten before they run.
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeCommand : DbCommand
    {
        private readonly SqlCeParameterCollection _parameters = new SqlCeParameterCollection();

        public override string CommandText { get; set; }
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; }
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return _parameters; }
        }

        protected override DbParameter CreateDbParameter()
        {
            return new SqlCeParameter();
        }

        public override void Cancel()
        {
        }

        /// <summary>
        /// Does nothing here, while SQL Server Compact's Prepare creates a prepared version of the
        /// command on the data source.
        /// </summary>
        public override void Prepare()
        {
        }

        public override int ExecuteNonQuery()
        {
            using (var command = CreateSqliteCommand())
            {
                // When the rewrite gives null, nothing runs and 0 rows are reported here, where
                // SQL Server Compact would run the statement itself.
                return command == null ? 0 : command.ExecuteNonQuery();
            }
        }

        public override object ExecuteScalar()
        {
            using (var command = CreateSqliteCommand())
            {
                return command == null ? null : command.ExecuteScalar();
            }
        }

        public new SqlCeDataReader ExecuteReader()
        {
            return (SqlCeDataReader)ExecuteDbDataReader(CommandBehavior.Default);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var command = CreateSqliteCommand();
            return new SqlCeDataReader(command, command.ExecuteReader(behavior));
        }

        /// <summary>
        /// The SQLite command for this one, or null for a statement that has nothing to do in SQLite.
        /// </summary>
        private SqliteCommand CreateSqliteCommand()
        {
            string sql = SqlRewriter.Rewrite(CommandText);
            if (sql == null) return null;
            var connection = (SqlCeConnection)DbConnection;
            var command = new SqliteCommand(sql, connection.Inner);
            var transaction = DbTransaction as SqlCeTransaction;
            if (transaction != null) command.Transaction = transaction.Inner;
            foreach (SqlCeParameter parameter in _parameters)
            {
                // Only the name and the value reach SQLite, with a DateTime passed as fixed text.
                // DbType and Size are dropped here, while SQL Server Compact uses them to type the
                // value it sends.
                command.Parameters.Add(new SqliteParameter(parameter.ParameterName, SqlRewriter.ToSqlite(parameter.Value)));
            }
            return command;
        }
    }

    /// <summary>
    /// Turns SQL Server Compact statements into SQLite ones.
    /// </summary>
    internal static class SqlRewriter
    {
        internal const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss.fffffff";

        private static readonly Regex Identity = new Regex(@"(\[\w+\])\s+Int\s+NOT\s+NULL\s+IDENTITY(\s*\(\s*\d+\s*,\s*\d+\s*\))?", RegexOptions.IgnoreCase);
        private static readonly Regex PrimaryKeyConstraint = new Regex(@",\s*CONSTRAINT\s*\[\w+\]\s*PRIMARY\s+KEY\s*\([^)]*\)", RegexOptions.IgnoreCase);
        private static readonly Regex ForeignKey = new Regex(@"^\s*ALTER\s+TABLE\s*(\[\w+\])\s*ADD\s+CONSTRAINT\s*(\[\w+\])\s*FOREIGN\s+KEY\s*\(\s*(\[\w+\])\s*\)\s*REFERENCES\s*(\[\w+\])\s*\(\s*(\[\w+\])\s*\)(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex Top = new Regex(@"SELECT\s+TOP\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex LastIdentity = new Regex(@"CONVERT\s*\(\s*Int\s*,\s*@@IDENTITY\s*\)", RegexOptions.IgnoreCase);

        public static string Rewrite(string sql)
        {
            // An identity column becomes SQLite's own row id, which is also the primary key.
            if (Identity.IsMatch(sql))
            {
                sql = Identity.Replace(sql, "$1 INTEGER PRIMARY KEY AUTOINCREMENT");
                sql = PrimaryKeyConstraint.Replace(sql, "");
            }
            var foreignKey = ForeignKey.Match(sql);
            if (foreignKey.Success)
            {
                // SQL Server Compact adds a real constraint that also rejects rows pointing at
                // missing keys. Here only the delete rule survives, as a trigger, and a key with
                // no such rule gives null and runs nothing.
                return ForeignKeyTrigger(foreignKey);
            }
            sql = LastIdentity.Replace(sql, "CAST(last_insert_rowid() AS INTEGER)");
            return RewriteTop(sql);
        }

        /// <summary>
        /// SQLite cannot add a foreign key to an existing table: its delete rule is kept as a trigger
        /// on the referenced table; a rule that does nothing leaves nothing to run.
        /// </summary>
        private static string ForeignKeyTrigger(Match m)
        {
            string table = m.Groups[1].Value, name = m.Groups[2].Value, column = m.Groups[3].Value;
            string refTable = m.Groups[4].Value, refColumn = m.Groups[5].Value, rules = m.Groups[6].Value;
            string action;
            if (Regex.IsMatch(rules, @"ON\s+DELETE\s+CASCADE", RegexOptions.IgnoreCase))
                action = string.Format("DELETE FROM {0} WHERE {1} = old.{2};", table, column, refColumn);
            else if (Regex.IsMatch(rules, @"ON\s+DELETE\s+SET\s+NULL", RegexOptions.IgnoreCase))
                action = string.Format("UPDATE {0} SET {1} = NULL WHERE {1} = old.{2};", table, column, refColumn);
            else
                return null;
            return string.Format("CREATE TRIGGER {0} AFTER DELETE ON {1} BEGIN {2} END", name, refTable, action);
        }

        /// <summary>
        /// "SELECT TOP (n) ..." becomes "SELECT ... LIMIT n", the LIMIT placed where that SELECT ends:
        /// at the parenthesis that closes its subquery, or at the end of the statement.
        /// </summary>
        private static string RewriteTop(string sql)
        {
            Match m;
            while ((m = Top.Match(sql)).Success)
            {
                string rest = sql.Substring(m.Index + m.Length);
                int depth = 0, end = rest.Length;
                bool quoted = false;
                for (int i = 0; i < rest.Length; i++)
                {
                    char c = rest[i];
                    if (c == '\'') quoted = !quoted;
                    if (quoted) continue;
                    if (c == '(') depth++;
                    else if (c == ')' && --depth < 0) { end = i; break; }
                }
                sql = sql.Substring(0, m.Index) + "SELECT" + rest.Substring(0, end).TrimEnd(' ', ';', '\r', '\n')
                      + " LIMIT " + m.Groups[1].Value + rest.Substring(end);
            }
            return sql;
        }

        public static object ToSqlite(object value)
        {
            // Fixed-width text keeps date order and equality right in SQLite.
            if (value is DateTime) return ((DateTime)value).ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            return value;
        }
    }

    public sealed class SqlCeParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override string SourceColumn { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override int Size { get; set; }

        public SqlCeParameter()
        {
            Direction = ParameterDirection.Input;
        }

        public override void ResetDbType()
        {
            DbType = DbType.String;
        }
    }

    public sealed class SqlCeParameterCollection : DbParameterCollection
    {
        private readonly List<SqlCeParameter> _items = new List<SqlCeParameter>();

        public override int Count { get { return _items.Count; } }
        public override object SyncRoot { get { return _items; } }

        public override int Add(object value)
        {
            _items.Add((SqlCeParameter)value);
            return _items.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (var value in values) Add(value);
        }

        public override void Clear() { _items.Clear(); }
        public override bool Contains(object value) { return _items.Contains(value as SqlCeParameter); }
        public override bool Contains(string value) { return IndexOf(value) >= 0; }
        public override void CopyTo(Array array, int index) { ((ICollection)_items).CopyTo(array, index); }
        public override IEnumerator GetEnumerator() { return _items.GetEnumerator(); }
        public override int IndexOf(object value) { return _items.IndexOf(value as SqlCeParameter); }
        public override int IndexOf(string parameterName) { return _items.FindIndex(p => p.ParameterName == parameterName); }
        public override void Insert(int index, object value) { _items.Insert(index, (SqlCeParameter)value); }
        public override void Remove(object value) { _items.Remove(value as SqlCeParameter); }
        public override void RemoveAt(int index) { _items.RemoveAt(index); }
        public override void RemoveAt(string parameterName) { _items.RemoveAt(IndexOf(parameterName)); }
        protected override DbParameter GetParameter(int index) { return _items[index]; }
        protected override DbParameter GetParameter(string parameterName) { return _items[IndexOf(parameterName)]; }
        protected override void SetParameter(int index, DbParameter value) { _items[index] = (SqlCeParameter)value; }
        protected override void SetParameter(string parameterName, DbParameter value) { _items[IndexOf(parameterName)] = (SqlCeParameter)value; }
    }
}
