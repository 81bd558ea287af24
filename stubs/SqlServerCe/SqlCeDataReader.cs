// Stand-in for SQL Server Compact 3.5 (System.Data.SqlServerCe): the data reader that LINQ to SQL
// reads query results from. Columns and values have the declared column types, as in SQL Server
// Compact; values of expressions keep SQLite's types (Int64, Double, text) and are converted to the
// types the caller asks for.
using System.Collections;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteCommand _command;
        private readonly SqliteDataReader _inner;

        internal SqlCeDataReader(SqliteCommand command, SqliteDataReader inner)
        {
            _command = command;
            _inner = inner;
        }

        public override int Depth { get { return _inner.Depth; } }
        public override int FieldCount { get { return _inner.FieldCount; } }
        public override bool HasRows { get { return _inner.HasRows; } }
        public override bool IsClosed { get { return _inner.IsClosed; } }
        public override int RecordsAffected { get { return _inner.RecordsAffected; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read() { return _inner.Read(); }
        public override bool NextResult() { return _inner.NextResult(); }
        public override string GetName(int ordinal) { return _inner.GetName(ordinal); }
        public override int GetOrdinal(string name) { return _inner.GetOrdinal(name); }
        public override string GetDataTypeName(int ordinal) { return _inner.GetDataTypeName(ordinal); }

        /// <summary>
        /// The declared type; the identity column, declared Int, is kept by SQLite as INTEGER.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            return string.Equals(_inner.GetDataTypeName(ordinal), "INTEGER", StringComparison.OrdinalIgnoreCase)
                ? typeof(int) : _inner.GetFieldType(ordinal);
        }

        public override bool IsDBNull(int ordinal) { return _inner.IsDBNull(ordinal); }
        public override IEnumerator GetEnumerator() { return new DbEnumerator(this); }

        public override object GetValue(int ordinal)
        {
            object value = _inner.GetValue(ordinal);
            Type type = GetFieldType(ordinal);
            if (value is DBNull || type.IsInstanceOfType(value)) return value;
            // SQL Server Compact returns dates from a native datetime column. Here they come back
            // by parsing the fixed text that ToSqlite writes for parameters, so text in any other
            // form throws FormatException.
            if (type == typeof(DateTime)) return DateTime.ParseExact(value.ToString(), SqlRewriter.DateTimeFormat, CultureInfo.InvariantCulture);
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// What LINQ to SQL reads when it buffers an open reader into a DataTable: SQLite's schema with
        /// the declared types, without key information, so that the table keeps every row read.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            DataTable schema = _inner.GetSchemaTable();
            foreach (DataColumn column in schema.Columns) column.ReadOnly = false;
            for (int i = 0; i < schema.Rows.Count; i++)
            {
                schema.Rows[i]["DataType"] = GetFieldType(i);
                schema.Rows[i]["IsKey"] = schema.Rows[i]["IsUnique"] = false;
            }
            return schema;
        }

        public override int GetValues(object[] values)
        {
            int count = Math.Min(values.Length, FieldCount);
            for (int i = 0; i < count; i++) values[i] = GetValue(i);
            return count;
        }

        public override bool GetBoolean(int ordinal) { return Convert.ToBoolean(GetValue(ordinal)); }
        public override byte GetByte(int ordinal) { return Convert.ToByte(GetValue(ordinal)); }
        public override char GetChar(int ordinal) { return Convert.ToChar(GetValue(ordinal)); }
        public override decimal GetDecimal(int ordinal) { return Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return new Guid(GetString(ordinal)); }
        public override short GetInt16(int ordinal) { return Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return Convert.ToString(GetValue(ordinal), CultureInfo.InvariantCulture); }

        public override DateTime GetDateTime(int ordinal)
        {
            object value = GetValue(ordinal);
            if (value is DateTime) return (DateTime)value;
            return DateTime.ParseExact(value.ToString(), SqlRewriter.DateTimeFormat, CultureInfo.InvariantCulture);
        }

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        public override void Close()
        {
            _inner.Close();
            _command.Dispose();
        }
    }
}
