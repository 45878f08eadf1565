// Stand-in for CSLA .NET (Csla.dll): Csla.Data.SafeDataReader - a data reader whose getters,
// by column name or ordinal, return the type's default (empty string, 0, false, MinValue)
// for a database null.
using System;
using System.Data;

namespace Csla.Data
{
    public class SafeDataReader : IDataReader
    {
        private readonly IDataReader dataReader;

        public SafeDataReader(IDataReader dataReader)
        {
            this.dataReader = dataReader;
        }

        protected IDataReader DataReader { get { return dataReader; } }

        public bool Read() { return dataReader.Read(); }
        public bool NextResult() { return dataReader.NextResult(); }
        public void Close() { dataReader.Close(); }
        public int Depth { get { return dataReader.Depth; } }
        public bool IsClosed { get { return dataReader.IsClosed; } }
        public int RecordsAffected { get { return dataReader.RecordsAffected; } }
        public int FieldCount { get { return dataReader.FieldCount; } }
        public DataTable GetSchemaTable() { return dataReader.GetSchemaTable(); }
        public void Dispose() { dataReader.Dispose(); }

        public int GetOrdinal(string name) { return dataReader.GetOrdinal(name); }
        public string GetName(int i) { return dataReader.GetName(i); }
        public string GetDataTypeName(int i) { return dataReader.GetDataTypeName(i); }
        public Type GetFieldType(int i) { return dataReader.GetFieldType(i); }
        public bool IsDBNull(int i) { return dataReader.IsDBNull(i); }
        public bool IsDBNull(string name) { return IsDBNull(GetOrdinal(name)); }
        public IDataReader GetData(int i) { return dataReader.GetData(i); }
        public int GetValues(object[] values) { return dataReader.GetValues(values); }

        public object this[int i] { get { return GetValue(i); } }
        public object this[string name] { get { return GetValue(name); } }

        public object GetValue(int i) { return IsDBNull(i) ? null : dataReader.GetValue(i); }
        public object GetValue(string name) { return GetValue(GetOrdinal(name)); }

        public string GetString(int i) { return IsDBNull(i) ? string.Empty : dataReader.GetString(i); }
        public string GetString(string name) { return GetString(GetOrdinal(name)); }

        /// <summary>
        /// The Int32, Int16, Int64, Double, Float, Decimal and Boolean getters here read the column
        /// with GetValue and pass it through Convert, unlike CSLA, which calls the wrapped reader's
        /// own typed getter. So a column of another numeric type, or a numeric string such as "12",
        /// gives a value here where the wrapped reader's typed getter may throw
        /// InvalidCastException.
        /// </summary>
        public int GetInt32(int i) { return IsDBNull(i) ? 0 : Convert.ToInt32(dataReader.GetValue(i)); }
        public int GetInt32(string name) { return GetInt32(GetOrdinal(name)); }

        public short GetInt16(int i) { return IsDBNull(i) ? (short)0 : Convert.ToInt16(dataReader.GetValue(i)); }
        public short GetInt16(string name) { return GetInt16(GetOrdinal(name)); }

        public long GetInt64(int i) { return IsDBNull(i) ? 0 : Convert.ToInt64(dataReader.GetValue(i)); }
        public long GetInt64(string name) { return GetInt64(GetOrdinal(name)); }

        public double GetDouble(int i) { return IsDBNull(i) ? 0 : Convert.ToDouble(dataReader.GetValue(i)); }
        public double GetDouble(string name) { return GetDouble(GetOrdinal(name)); }

        public float GetFloat(int i) { return IsDBNull(i) ? 0 : Convert.ToSingle(dataReader.GetValue(i)); }
        public float GetFloat(string name) { return GetFloat(GetOrdinal(name)); }

        public decimal GetDecimal(int i) { return IsDBNull(i) ? 0 : Convert.ToDecimal(dataReader.GetValue(i)); }
        public decimal GetDecimal(string name) { return GetDecimal(GetOrdinal(name)); }

        public bool GetBoolean(int i) { return !IsDBNull(i) && Convert.ToBoolean(dataReader.GetValue(i)); }
        public bool GetBoolean(string name) { return GetBoolean(GetOrdinal(name)); }

        public byte GetByte(int i) { return IsDBNull(i) ? (byte)0 : dataReader.GetByte(i); }
        public byte GetByte(string name) { return GetByte(GetOrdinal(name)); }

        public char GetChar(int i) { return IsDBNull(i) ? char.MinValue : dataReader.GetChar(i); }
        public char GetChar(string name) { return GetChar(GetOrdinal(name)); }

        public DateTime GetDateTime(int i) { return IsDBNull(i) ? DateTime.MinValue : dataReader.GetDateTime(i); }
        public DateTime GetDateTime(string name) { return GetDateTime(GetOrdinal(name)); }

        public Guid GetGuid(int i) { return IsDBNull(i) ? Guid.Empty : dataReader.GetGuid(i); }
        public Guid GetGuid(string name) { return GetGuid(GetOrdinal(name)); }

        public long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return IsDBNull(i) ? 0 : dataReader.GetBytes(i, fieldOffset, buffer, bufferOffset, length);
        }

        public long GetBytes(string name, long fieldOffset, byte[] buffer, int bufferOffset, int length)
        {
            return GetBytes(GetOrdinal(name), fieldOffset, buffer, bufferOffset, length);
        }

        public long GetChars(int i, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return IsDBNull(i) ? 0 : dataReader.GetChars(i, fieldOffset, buffer, bufferOffset, length);
        }

        public long GetChars(string name, long fieldOffset, char[] buffer, int bufferOffset, int length)
        {
            return GetChars(GetOrdinal(name), fieldOffset, buffer, bufferOffset, length);
        }
    }
}
