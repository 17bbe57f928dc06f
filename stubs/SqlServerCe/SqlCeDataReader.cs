// Stand-in for the SQL Server Compact 4.0 data reader (System.Data.SqlServerCe.SqlCeDataReader):
// wraps a Mono.Data.Sqlite reader and gives each value the .NET type of its declared column type
// (UNIQUEIDENTIFIER Guid, INT Int32, BIGINT Int64, BIT Boolean, DATETIME DateTime, FLOAT Double,
// NVARCHAR/NCHAR/NTEXT String); an integral value of an expression column (COUNT(*), MAX(...))
// comes back as Int32 when it fits, as SQL CE gives it.

using System.Collections;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    /// <summary>
    /// A forward-only reader over the rows of a <see cref="SqlCeCommand"/>.
    /// </summary>
    public sealed class SqlCeDataReader : DbDataReader
    {
        private readonly SqliteDataReader _inner;
        private Type[] _columnTypes;

        internal SqlCeDataReader(SqliteDataReader inner)
        {
            _inner = inner;
            ReadColumnTypes();
        }

        /// <summary>
        /// The depth of nesting; always 0.
        /// </summary>
        public override int Depth
        {
            get { return _inner.Depth; }
        }

        /// <summary>
        /// The number of columns.
        /// </summary>
        public override int FieldCount
        {
            get { return _inner.FieldCount; }
        }

        /// <summary>
        /// Whether the result has rows.
        /// </summary>
        public override bool HasRows
        {
            get { return _inner.HasRows; }
        }

        /// <summary>
        /// Whether the reader is closed.
        /// </summary>
        public override bool IsClosed
        {
            get { return _inner.IsClosed; }
        }

        /// <summary>
        /// The number of rows changed by the statements.
        /// </summary>
        public override int RecordsAffected
        {
            get { return _inner.RecordsAffected; }
        }

        /// <summary>
        /// The value of the column of that ordinal.
        /// </summary>
        public override object this[int ordinal]
        {
            get { return GetValue(ordinal); }
        }

        /// <summary>
        /// The value of the column of that name.
        /// </summary>
        public override object this[string name]
        {
            get { return GetValue(GetOrdinal(name)); }
        }

        /// <summary>
        /// Closes the reader.
        /// </summary>
        public override void Close()
        {
            _inner.Close();
        }

        /// <summary>
        /// Moves to the next row.
        /// </summary>
        public override bool Read()
        {
            return _inner.Read();
        }

        /// <summary>
        /// Moves to the next result.
        /// </summary>
        public override bool NextResult()
        {
            var result = _inner.NextResult();
            ReadColumnTypes();
            return result;
        }

        /// <summary>
        /// The value of the column, typed by its declared column type; DBNull for NULL.
        /// </summary>
        public override object GetValue(int ordinal)
        {
            var value = _inner.GetValue(ordinal);
            var type = _columnTypes[ordinal];
            if (type != null)
            {
                return SqlCeValues.ToClr(value, type);
            }

            if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
            {
                return (int)(long)value;
            }

            return value;
        }

        /// <summary>
        /// Fills the array with the values of the row and returns how many were copied.
        /// </summary>
        public override int GetValues(object[] values)
        {
            var count = Math.Min(values.Length, FieldCount);
            for (var i = 0; i < count; i++)
            {
                values[i] = GetValue(i);
            }

            return count;
        }

        /// <summary>
        /// Whether the column holds NULL.
        /// </summary>
        public override bool IsDBNull(int ordinal)
        {
            return _inner.IsDBNull(ordinal);
        }

        /// <summary>
        /// The column's name.
        /// </summary>
        public override string GetName(int ordinal)
        {
            return _inner.GetName(ordinal);
        }

        /// <summary>
        /// The ordinal of the column of that name.
        /// </summary>
        public override int GetOrdinal(string name)
        {
            return _inner.GetOrdinal(name);
        }

        /// <summary>
        /// The column's declared type name, e.g. "NVARCHAR(50)".
        /// </summary>
        public override string GetDataTypeName(int ordinal)
        {
            return _inner.GetDataTypeName(ordinal);
        }

        /// <summary>
        /// The .NET type of the column's values.
        /// </summary>
        public override Type GetFieldType(int ordinal)
        {
            var type = _columnTypes[ordinal];
            if (type != null)
            {
                return type;
            }

            var innerType = _inner.GetFieldType(ordinal);
            return innerType == typeof(long) ? typeof(int) : innerType;
        }

        /// <summary>
        /// The value as a Boolean.
        /// </summary>
        public override bool GetBoolean(int ordinal)
        {
            return Get<bool>(ordinal);
        }

        /// <summary>
        /// The value as a Byte.
        /// </summary>
        public override byte GetByte(int ordinal)
        {
            return Get<byte>(ordinal);
        }

        /// <summary>
        /// Copies bytes of a binary value.
        /// </summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length)
        {
            return _inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// The value as a Char.
        /// </summary>
        public override char GetChar(int ordinal)
        {
            return Get<char>(ordinal);
        }

        /// <summary>
        /// Copies characters of a text value.
        /// </summary>
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length)
        {
            return _inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);
        }

        /// <summary>
        /// The value as a DateTime.
        /// </summary>
        public override DateTime GetDateTime(int ordinal)
        {
            return Get<DateTime>(ordinal);
        }

        /// <summary>
        /// The value as a Decimal.
        /// </summary>
        public override decimal GetDecimal(int ordinal)
        {
            return Get<decimal>(ordinal);
        }

        /// <summary>
        /// The value as a Double.
        /// </summary>
        public override double GetDouble(int ordinal)
        {
            return Get<double>(ordinal);
        }

        /// <summary>
        /// The value as a Single.
        /// </summary>
        public override float GetFloat(int ordinal)
        {
            return Get<float>(ordinal);
        }

        /// <summary>
        /// The value as a Guid.
        /// </summary>
        public override Guid GetGuid(int ordinal)
        {
            return Get<Guid>(ordinal);
        }

        /// <summary>
        /// The value as an Int16.
        /// </summary>
        public override short GetInt16(int ordinal)
        {
            return Get<short>(ordinal);
        }

        /// <summary>
        /// The value as an Int32.
        /// </summary>
        public override int GetInt32(int ordinal)
        {
            return Get<int>(ordinal);
        }

        /// <summary>
        /// The value as an Int64.
        /// </summary>
        public override long GetInt64(int ordinal)
        {
            return Get<long>(ordinal);
        }

        /// <summary>
        /// The value as a String.
        /// </summary>
        public override string GetString(int ordinal)
        {
            return Get<string>(ordinal);
        }

        /// <summary>
        /// Enumerates the rows as data records.
        /// </summary>
        public override IEnumerator GetEnumerator()
        {
            return new DbEnumerator(this);
        }

        /// <summary>
        /// Handed on to the SQLite reader.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            return _inner.GetSchemaTable();
        }

        /// <summary>
        /// Closes the SQLite reader.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _inner.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The value converted to T; InvalidCastException for NULL.
        /// </summary>
        private T Get<T>(int ordinal)
        {
            var value = GetValue(ordinal);
            if (value is DBNull)
            {
                throw new InvalidCastException("The value of column " + GetName(ordinal) + " is NULL.");
            }

            return (T)SqlCeValues.ToClr(value, typeof(T));
        }

        private void ReadColumnTypes()
        {
            var count = _inner.IsClosed ? 0 : _inner.FieldCount;
            _columnTypes = new Type[count];
            for (var i = 0; i < count; i++)
            {
                _columnTypes[i] = SqlCeValues.ColumnType(_inner.GetDataTypeName(i));
            }
        }
    }
}
