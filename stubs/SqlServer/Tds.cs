// Stands in for Microsoft SQL Server's wire protocol (TDS 7.x): the token, type and value
// encodings that System.Data.SqlClient reads and writes. Used by Session.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>TDS type codes, token codes and constants used here.</summary>
    internal static class TdsConst
    {
        // Packet types
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06,
            TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;

        // Transaction manager requests
        public const ushort TmBeginXact = 5, TmCommitXact = 7, TmRollbackXact = 8;

        // Tokens
        public const byte ColMetadata = 0x81, Row = 0xD1, Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF,
            ReturnStatus = 0x79, ReturnValue = 0xAC, Error = 0xAA, LoginAck = 0xAD, EnvChange = 0xE3;

        // DONE status bits
        public const ushort DoneFinal = 0x00, DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdUpdate = 0xC5, CmdExecute = 0xE0;

        // Types
        public const byte Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, Int8 = 0x7F, DateTime4 = 0x3A,
            Flt4 = 0x3B, Money = 0x3C, DateTime = 0x3D, Flt8 = 0x3E, Money4 = 0x7A,
            Guid = 0x24, IntN = 0x26, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D, MoneyN = 0x6E,
            DateTimeN = 0x6F, Date = 0x28, Time = 0x29, DateTime2 = 0x2A, DateTimeOffset = 0x2B,
            BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF,
            NVarChar = 0xE7, NChar = 0xEF, Xml = 0xF1, Text = 0x23, Image = 0x22, NText = 0x63;

        public const ushort MaxLen = 0xFFFF;  // (MAX) types are sent in PLP chunks
        public const uint UserTypeTimestamp = 0x50;

        // Latin1_General_CI_AS
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        public static readonly Encoding Unicode = new UnicodeEncoding(false, false);
        public static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    }

    /// <summary>A TYPE_INFO: the type byte and its length, precision, scale or collation.</summary>
    internal sealed class TdsType
    {
        public byte Type;
        public int Length;          // length byte or USHORT max length (0xFFFF = MAX)
        public byte Precision, Scale;
        public byte[] Collation;
        public uint UserType;

        public bool IsPlp => Type == TdsConst.Xml ||
            (Length == TdsConst.MaxLen && (Type == TdsConst.NVarChar || Type == TdsConst.BigVarChar || Type == TdsConst.BigVarBinary));

        public static TdsType Of(byte type, int length) => new TdsType { Type = type, Length = length };
        public static TdsType NVarChar(int maxBytes) => new TdsType { Type = TdsConst.NVarChar, Length = maxBytes, Collation = TdsConst.Collation };
        public static TdsType Timestamp() => new TdsType { Type = TdsConst.BigBinary, Length = 8, UserType = TdsConst.UserTypeTimestamp };
    }

    /// <summary>Reads the client's requests.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] buf;
        public int Pos;
        public TdsReader(byte[] buf, int pos = 0) { this.buf = buf; Pos = pos; }
        public int Length => buf.Length;
        public bool AtEnd => Pos >= buf.Length;
        public byte PeekByte() => buf[Pos];

        public byte Byte() => buf[Pos++];
        public ushort UShort() { ushort v = BitConverter.ToUInt16(buf, Pos); Pos += 2; return v; }
        public int Int() { int v = BitConverter.ToInt32(buf, Pos); Pos += 4; return v; }
        public uint UInt() { uint v = BitConverter.ToUInt32(buf, Pos); Pos += 4; return v; }
        public long Long() { long v = BitConverter.ToInt64(buf, Pos); Pos += 8; return v; }
        public ulong ULong() { ulong v = BitConverter.ToUInt64(buf, Pos); Pos += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(buf, Pos, b, 0, n); Pos += n; return b; }
        public string UcsChars(int chars) { string s = TdsConst.Unicode.GetString(buf, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => UcsChars(Byte());
        public string UsVarChar() => UcsChars(UShort());

        public TdsType TypeInfo()
        {
            var t = new TdsType { Type = Byte() };
            switch (t.Type)
            {
                case TdsConst.IntN: case TdsConst.BitN: case TdsConst.FltN: case TdsConst.MoneyN:
                case TdsConst.DateTimeN: case TdsConst.Guid:
                    t.Length = Byte(); break;
                case TdsConst.DecimalN: case TdsConst.NumericN:
                    t.Length = Byte(); t.Precision = Byte(); t.Scale = Byte(); break;
                case TdsConst.Date: t.Length = 3; break;
                case TdsConst.Time: case TdsConst.DateTime2: case TdsConst.DateTimeOffset:
                    t.Scale = Byte(); break;
                case TdsConst.BigVarChar: case TdsConst.BigChar: case TdsConst.NVarChar: case TdsConst.NChar:
                    t.Length = UShort(); t.Collation = Bytes(5); break;
                case TdsConst.BigVarBinary: case TdsConst.BigBinary:
                    t.Length = UShort(); break;
                case TdsConst.Xml:
                    // The schema collection named by typed xml is read and dropped, so the value
                    // is taken as untyped xml; a real server validates typed xml against that
                    // collection.
                    if (Byte() != 0) { BVarChar(); BVarChar(); UsVarChar(); }
                    t.Length = TdsConst.MaxLen; break;
                case TdsConst.Text: case TdsConst.NText:
                    t.Length = Int(); t.Collation = Bytes(5); break;
                case TdsConst.Image:
                    t.Length = Int(); break;
                case TdsConst.Int1: case TdsConst.Bit: t.Length = 1; break;
                case TdsConst.Int2: t.Length = 2; break;
                case TdsConst.Int4: case TdsConst.Flt4: case TdsConst.DateTime4: case TdsConst.Money4: t.Length = 4; break;
                case TdsConst.Int8: case TdsConst.Flt8: case TdsConst.DateTime: case TdsConst.Money: t.Length = 8; break;
                // A real server also accepts sql_variant, CLR user-defined types and table-valued
                // parameters; here any of them throws, and the exception ends the session in Run.
                default: throw new NotSupportedException($"TDS type 0x{t.Type:X2} is not handled by the stand-in");
            }
            return t;
        }

        /// <summary>Reads one value of the given type; DBNull for NULL.</summary>
        public object Value(TdsType t)
        {
            switch (t.Type)
            {
                case TdsConst.Int1: return (int)Byte();
                case TdsConst.Bit: return Byte() != 0;
                case TdsConst.Int2: return (int)(short)UShort();
                case TdsConst.Int4: return Int();
                case TdsConst.Int8: return Long();
                case TdsConst.Flt4: return (double)BitConverter.ToSingle(Bytes(4), 0);
                case TdsConst.Flt8: return BitConverter.ToDouble(Bytes(8), 0);
                case TdsConst.DateTime: return TdsDate.FromDateTime(Int(), UInt());
                case TdsConst.DateTime4: return TdsDate.FromSmallDateTime(UShort(), UShort());
            }
            if (t.IsPlp) return PlpValue(t);
            int len;
            switch (t.Type)
            {
                case TdsConst.BigVarChar: case TdsConst.BigChar: case TdsConst.NVarChar: case TdsConst.NChar:
                case TdsConst.BigVarBinary: case TdsConst.BigBinary:
                    len = UShort(); if (len == 0xFFFF) return DBNull.Value; break;
                case TdsConst.Text: case TdsConst.NText: case TdsConst.Image:
                    len = Byte(); if (len == 0) return DBNull.Value;
                    Bytes(len); Bytes(8); len = Int(); break;   // text pointer, timestamp, then data
                case TdsConst.Date: case TdsConst.Time: case TdsConst.DateTime2: case TdsConst.DateTimeOffset:
                default:
                    len = Byte(); if (len == 0) return DBNull.Value; break;
            }
            byte[] b = Bytes(len);
            switch (t.Type)
            {
                case TdsConst.IntN:
                    switch (len) { case 1: return (int)b[0]; case 2: return (int)BitConverter.ToInt16(b, 0); case 4: return BitConverter.ToInt32(b, 0); default: return BitConverter.ToInt64(b, 0); }
                case TdsConst.BitN: return b[0] != 0;
                case TdsConst.FltN: return len == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case TdsConst.MoneyN:
                    long m = len == 4 ? BitConverter.ToInt32(b, 0) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                    return m / 10000m;
                case TdsConst.DateTimeN:
                    return len == 4 ? TdsDate.FromSmallDateTime(BitConverter.ToUInt16(b, 0), BitConverter.ToUInt16(b, 2))
                                    : TdsDate.FromDateTime(BitConverter.ToInt32(b, 0), BitConverter.ToUInt32(b, 4));
                case TdsConst.Guid: return new Guid(b);
                case TdsConst.DecimalN: case TdsConst.NumericN: return TdsDate.Decimal(b, t.Scale);
                case TdsConst.Date: return TdsDate.FromDate(b, 0);
                case TdsConst.DateTime2: return TdsDate.FromDateTime2(b, t.Scale);
                case TdsConst.DateTimeOffset: return TdsDate.FromDateTime2(b, t.Scale);  // offset dropped
                case TdsConst.Time: return TdsDate.FromTime(b, 0, b.Length, t.Scale);
                case TdsConst.NVarChar: case TdsConst.NChar: case TdsConst.NText: return TdsConst.Unicode.GetString(b);
                // Varchar, char and text data are decoded as Latin-1 whatever collation the client
                // sent, whereas a real server uses the code page of the value's collation.
                case TdsConst.BigVarChar: case TdsConst.BigChar: case TdsConst.Text: return TdsConst.Latin1.GetString(b);
                default: return b;
            }
        }

        private object PlpValue(TdsType t)
        {
            ulong total = ULong();
            if (total == ulong.MaxValue) return DBNull.Value;
            var ms = new MemoryStream();
            for (uint chunk = UInt(); chunk != 0; chunk = UInt())
                ms.Write(Bytes((int)chunk), 0, (int)chunk);
            byte[] b = ms.ToArray();
            if (t.Type == TdsConst.BigVarBinary) return b;
            if (t.Type == TdsConst.BigVarChar) return TdsConst.Latin1.GetString(b);
            string s = TdsConst.Unicode.GetString(b);
            return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;   // xml may start with a BOM
        }
    }

    /// <summary>Date and number conversions of the TDS encodings.</summary>
    internal static class TdsDate
    {
        private static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        public static DateTime FromDateTime(int days, uint ticks300) =>
            Base1900.AddDays(days).AddMilliseconds(Math.Round(ticks300 * 10.0 / 3.0));

        public static DateTime FromSmallDateTime(ushort days, ushort minutes) => Base1900.AddDays(days).AddMinutes(minutes);

        public static void ToDateTime(DateTime dt, out int days, out uint ticks300)
        {
            days = (int)(dt.Date - Base1900).TotalDays;
            long t = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / 10000000.0);
            if (t >= 300L * 86400) { days++; t = 0; }
            ticks300 = (uint)t;
        }

        public static DateTime FromDate(byte[] b, int at) => new DateTime(1, 1, 1).AddDays(b[at] | (b[at + 1] << 8) | (b[at + 2] << 16));

        public static DateTime FromTime(byte[] b, int at, int len, byte scale)
        {
            long v = 0;
            for (int i = len - 1; i >= 0; i--) v = (v << 8) | b[at + i];
            for (int i = scale; i < 7; i++) v *= 10;
            return new DateTime(1, 1, 1).AddTicks(v);
        }

        public static DateTime FromDateTime2(byte[] b, byte scale)
        {
            int timeLen = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
            DateTime time = FromTime(b, 0, timeLen, scale);
            return FromDate(b, timeLen).Add(time.TimeOfDay);
        }

        public static decimal Decimal(byte[] b, byte scale)
        {
            int lo = b.Length > 4 ? BitConverter.ToInt32(b, 1) : 0;
            int mid = b.Length > 8 ? BitConverter.ToInt32(b, 5) : 0;
            int hi = b.Length > 12 ? BitConverter.ToInt32(b, 9) : 0;
            return new decimal(lo, mid, hi, b[0] == 0, scale);
        }
    }

    /// <summary>Builds the server's reply tokens; Session splits them into packets.</summary>
    internal sealed class TdsWriter
    {
        private readonly MemoryStream ms = new MemoryStream();
        public byte[] ToArray() => ms.ToArray();
        public long Length => ms.Length;

        public void Byte(byte b) => ms.WriteByte(b);
        public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        public void UShort(int v) => Bytes(BitConverter.GetBytes((ushort)v));
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void UInt(uint v) => Bytes(BitConverter.GetBytes(v));
        public void ULong(ulong v) => Bytes(BitConverter.GetBytes(v));
        public void BVarChar(string s) { Byte((byte)s.Length); Bytes(TdsConst.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { UShort(s.Length); Bytes(TdsConst.Unicode.GetBytes(s)); }

        public void Done(byte token, ushort status, ushort curCmd, long rows)
        {
            Byte(token); UShort(status); UShort(curCmd); ULong((ulong)rows);
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            var body = new TdsWriter();
            body.Byte(type); body.BVarChar(newValue); body.BVarChar(oldValue);
            Byte(TdsConst.EnvChange); UShort((int)body.Length); Bytes(body.ToArray());
        }

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue = null)
        {
            oldValue = oldValue ?? new byte[0];
            Byte(TdsConst.EnvChange); UShort(3 + newValue.Length + oldValue.Length);
            Byte(type); Byte((byte)newValue.Length); Bytes(newValue); Byte((byte)oldValue.Length); Bytes(oldValue);
        }

        /// <summary>RETURNVALUE: the value of the OUTPUT parameter at ordinal of an RPC call.</summary>
        public void ReturnValue(int ordinal, string name, TdsType type, object value)
        {
            Byte(TdsConst.ReturnValue);
            UShort(ordinal);
            BVarChar(name);
            Byte(0x01);
            UInt(0);
            UShort(0x0001);
            TypeInfo(type);
            Value(type, value);
        }

        public void Error(int number, byte state, byte severity, string message, string server, string proc, int line)
        {
            var body = new TdsWriter();
            body.Int(number); body.Byte(state); body.Byte(severity);
            body.UsVarChar(message.Length > 4000 ? message.Substring(0, 4000) : message);
            body.BVarChar(server); body.BVarChar(proc ?? ""); body.Int(line);
            Byte(TdsConst.Error); UShort((int)body.Length); Bytes(body.ToArray());
        }

        public void TypeInfo(TdsType t)
        {
            Byte(t.Type);
            switch (t.Type)
            {
                case TdsConst.IntN: case TdsConst.BitN: case TdsConst.FltN: case TdsConst.MoneyN:
                case TdsConst.DateTimeN: case TdsConst.Guid:
                    Byte((byte)t.Length); break;
                case TdsConst.DecimalN: case TdsConst.NumericN:
                    Byte((byte)t.Length); Byte(t.Precision); Byte(t.Scale); break;
                case TdsConst.Time: case TdsConst.DateTime2: case TdsConst.DateTimeOffset:
                    Byte(t.Scale); break;
                case TdsConst.BigVarChar: case TdsConst.BigChar: case TdsConst.NVarChar: case TdsConst.NChar:
                    UShort(t.Length); Bytes(t.Collation ?? TdsConst.Collation); break;
                case TdsConst.BigVarBinary: case TdsConst.BigBinary:
                    UShort(t.Length); break;
                case TdsConst.Xml: Byte(0); break;
                case TdsConst.Text: case TdsConst.NText: case TdsConst.Image:
                    throw new NotSupportedException("text/ntext/image are not sent back by the stand-in");
            }
        }

        /// <summary>Writes a value of type t; value is DBNull/null or already of a fitting .NET type.</summary>
        public void Value(TdsType t, object value)
        {
            bool isNull = value == null || value is DBNull;
            switch (t.Type)
            {
                case TdsConst.IntN:
                    if (isNull) { Byte(0); return; }
                    Byte((byte)t.Length);
                    long l = Convert.ToInt64(value);
                    switch (t.Length) { case 1: Byte((byte)l); break; case 2: UShort((int)l); break; case 4: Int((int)l); break; default: ULong((ulong)l); break; }
                    return;
                case TdsConst.BitN:
                    if (isNull) { Byte(0); return; }
                    Byte(1); Byte((byte)(Convert.ToBoolean(value) ? 1 : 0)); return;
                case TdsConst.FltN:
                    if (isNull) { Byte(0); return; }
                    Byte((byte)t.Length);
                    if (t.Length == 4) Bytes(BitConverter.GetBytes(Convert.ToSingle(value)));
                    else Bytes(BitConverter.GetBytes(Convert.ToDouble(value)));
                    return;
                case TdsConst.DateTimeN:
                    if (isNull) { Byte(0); return; }
                    DateTime dt = (DateTime)value;
                    if (t.Length == 4)
                    {
                        Byte(4); UShort((int)(dt.Date - new DateTime(1900, 1, 1)).TotalDays); UShort((int)dt.TimeOfDay.TotalMinutes);
                        return;
                    }
                    TdsDate.ToDateTime(dt, out int days, out uint ticks);
                    Byte(8); Int(days); UInt(ticks); return;
                case TdsConst.Guid:
                    if (isNull) { Byte(0); return; }
                    Byte(16); Bytes(((Guid)value).ToByteArray()); return;
                case TdsConst.MoneyN:
                    if (isNull) { Byte(0); return; }
                    long money = (long)Math.Round(Convert.ToDecimal(value) * 10000m);
                    Byte(8); Int((int)(money >> 32)); UInt((uint)money); return;
                case TdsConst.DecimalN: case TdsConst.NumericN:
                    if (isNull) { Byte(0); return; }
                    DecimalValue(Convert.ToDecimal(value), t.Scale); return;
            }
            byte[] data = null;
            if (!isNull)
            {
                switch (t.Type)
                {
                    case TdsConst.NVarChar: case TdsConst.NChar: case TdsConst.Xml:
                        data = TdsConst.Unicode.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                    case TdsConst.BigVarChar: case TdsConst.BigChar:
                        data = TdsConst.Latin1.GetBytes(Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                    default:
                        data = (byte[])value; break;
                }
            }
            if (t.IsPlp)
            {
                if (isNull) { ULong(ulong.MaxValue); return; }
                ULong((ulong)data.Length);
                if (data.Length > 0) { UInt((uint)data.Length); Bytes(data); }
                UInt(0);
                return;
            }
            if (isNull) { UShort(0xFFFF); return; }
            if (t.Type == TdsConst.BigBinary && data.Length < t.Length)
                Array.Resize(ref data, t.Length);   // binary(n) is fixed length
            UShort(data.Length); Bytes(data);
        }

        private void DecimalValue(decimal d, byte scale)
        {
            decimal mag = Math.Abs(Math.Round(d, scale));
            for (int i = 0; i < scale; i++) mag *= 10;
            int[] bits = decimal.GetBits(decimal.Truncate(mag));
            Byte(17); Byte((byte)(d < 0 ? 0 : 1)); Int(bits[0]); Int(bits[1]); Int(bits[2]); Int(0);
        }
    }
}
