// TDS 7.4 wire format: packets, TYPE_INFO, parameter values in, column/return values out.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    static class T // TDS data type bytes
    {
        public const byte Null = 0x1F, Int1 = 0x30, Bit = 0x32, Int2 = 0x34, Int4 = 0x38, DateTim4 = 0x3A, Flt4 = 0x3B,
            Money = 0x3C, DateTime = 0x3D, Flt8 = 0x3E, Money4 = 0x7A, Int8 = 0x7F, Decimal = 0x37, Numeric = 0x3F,
            Guid = 0x24, IntN = 0x26, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D, MoneyN = 0x6E,
            DateTimN = 0x6F, DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B,
            BigVarBin = 0xA5, BigVarChr = 0xA7, BigBinary = 0xAD, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF,
            Xml = 0xF1, Text = 0x23, NText = 0x63, Image = 0x22, Variant = 0x62, Tvp = 0xF3;
    }

    /// <summary>One TYPE_INFO; for a table-valued parameter also its columns.</summary>
    class TypeInfo
    {
        public byte Type; public int Len; public byte Prec, Scale; public byte[] Collation;
        public List<TypeInfo> Columns; public List<ushort> ColumnFlags;
        public bool IsPlp => Type == T.Xml || (Len == 0xFFFF && (Type == T.BigVarChr || Type == T.BigChar
            || Type == T.NVarChar || Type == T.NChar || Type == T.BigVarBin || Type == T.BigBinary));
        public static readonly byte[] DefaultCollation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS
        public static TypeInfo NVarCharMax() => new TypeInfo { Type = T.NVarChar, Len = 0xFFFF, Collation = DefaultCollation };
    }

    /// <summary>Reads TDS messages off the socket and writes responses split into packets.</summary>
    class TdsStream
    {
        readonly NetworkStream s;
        public int PacketSize = 4096;
        byte[] buf = new byte[4096]; int n = 8; byte type = 4, packetId = 1;
        public TdsStream(NetworkStream s) { this.s = s; }

        public byte[] ReadMessage(out byte type, out byte status)
        {
            var hdr = new byte[8]; var ms = new MemoryStream(); type = 0; status = 0; bool first = true;
            while (true)
            {
                if (!ReadFull(hdr, 8)) return null;
                if (first) { type = hdr[0]; status = hdr[1]; first = false; }
                int len = (hdr[2] << 8) | hdr[3];
                var body = new byte[len - 8];
                if (!ReadFull(body, body.Length)) return null;
                ms.Write(body, 0, body.Length);
                if ((hdr[1] & 1) != 0) return ms.ToArray();
            }
        }

        bool ReadFull(byte[] b, int count)
        {
            for (int got = 0; got < count;) { int k = s.Read(b, got, count - got); if (k <= 0) return false; got += k; }
            return true;
        }

        public void Begin(byte packetType = 4) { type = packetType; packetId = 1; n = 8; if (buf.Length != PacketSize) buf = new byte[PacketSize]; }

        public void Write(byte[] b, int off, int count)
        {
            while (count > 0)
            {
                if (n == buf.Length) Send(false);
                int k = Math.Min(count, buf.Length - n);
                Buffer.BlockCopy(b, off, buf, n, k); n += k; off += k; count -= k;
            }
        }

        public void Write(MemoryStream m) => Write(m.GetBuffer(), 0, (int)m.Length);
        public void End() => Send(true);

        void Send(bool eom)
        {
            buf[0] = type; buf[1] = (byte)(eom ? 1 : 0); buf[2] = (byte)(n >> 8); buf[3] = (byte)n;
            // The SPID bytes of every packet header are always written as zero here, while a real
            // SQL Server fills them with the server process ID of the connection.
            buf[4] = buf[5] = 0; buf[6] = packetId++; buf[7] = 0;
            s.Write(buf, 0, n); n = 8;
        }
    }

    /// <summary>Little-endian reader over one whole request message.</summary>
    class TdsReader
    {
        readonly byte[] b; public int Pos;
        public TdsReader(byte[] b) { this.b = b; }
        public bool End => Pos >= b.Length;
        public byte Peek => b[Pos];
        public byte U8() => b[Pos++];
        public ushort U16() { Pos += 2; return BitConverter.ToUInt16(b, Pos - 2); }
        public short I16() { Pos += 2; return BitConverter.ToInt16(b, Pos - 2); }
        public int I32() { Pos += 4; return BitConverter.ToInt32(b, Pos - 4); }
        public uint U32() { Pos += 4; return BitConverter.ToUInt32(b, Pos - 4); }
        public long I64() { Pos += 8; return BitConverter.ToInt64(b, Pos - 8); }
        public ulong U64() { Pos += 8; return BitConverter.ToUInt64(b, Pos - 8); }
        public byte[] Bytes(int k) { var r = new byte[k]; Buffer.BlockCopy(b, Pos, r, 0, k); Pos += k; return r; }
        public ulong UInt(int k) { ulong v = 0; for (int i = k - 1; i >= 0; i--) v = (v << 8) | b[Pos + i]; Pos += k; return v; }
        public string UStr(int chars) { var s = Encoding.Unicode.GetString(b, Pos, chars * 2); Pos += chars * 2; return s; }
        public string BVarChar() => UStr(U8());
        public string UsVarChar() => UStr(U16());
        /// <summary>
        /// The ALL_HEADERS block, which can carry the transaction descriptor and outstanding
        /// request count, is only skipped here by jumping past its stated total length. SQL Server
        /// reads these headers, and uses the transaction descriptor to tie the request to an open
        /// transaction.
        /// </summary>
        public void SkipAllHeaders() { if (b.Length >= 4 && BitConverter.ToInt32(b, 0) <= b.Length) Pos = BitConverter.ToInt32(b, 0); }

        public TypeInfo TypeInfo()
        {
            var t = new TypeInfo { Type = U8() };
            switch (t.Type)
            {
                case T.Null: break;
                case T.Int1: case T.Bit: t.Len = 1; break;
                case T.Int2: t.Len = 2; break;
                case T.Int4: case T.DateTim4: case T.Flt4: case T.Money4: t.Len = 4; break;
                case T.Money: case T.DateTime: case T.Flt8: case T.Int8: t.Len = 8; break;
                case T.Guid: case T.IntN: case T.BitN: case T.FltN: case T.MoneyN: case T.DateTimN: t.Len = U8(); break;
                case T.DecimalN: case T.NumericN: case T.Decimal: case T.Numeric: t.Len = U8(); t.Prec = U8(); t.Scale = U8(); break;
                case T.DateN: break;
                case T.TimeN: case T.DateTime2N: case T.DateTimeOffsetN: t.Scale = U8(); break;
                case T.BigVarChr: case T.BigChar: case T.NVarChar: case T.NChar: t.Len = U16(); t.Collation = Bytes(5); break;
                case T.BigVarBin: case T.BigBinary: t.Len = U16(); break;
                case T.Text: case T.NText: t.Len = I32(); t.Collation = Bytes(5); break;
                case T.Image: case T.Variant: t.Len = I32(); break;
                // Any XML schema collection named here is read and discarded, so typed XML is
                // never checked against it, unlike SQL Server, which validates typed XML against
                // its schema collection.
                case T.Xml: if (U8() != 0) { BVarChar(); BVarChar(); UsVarChar(); } break;
                case T.Tvp:
                    BVarChar(); BVarChar(); BVarChar(); // db, schema, type name (all may be empty)
                    t.Columns = new List<TypeInfo>(); t.ColumnFlags = new List<ushort>();
                    ushort count = U16();
                    if (count != 0xFFFF)
                        for (int i = 0; i < count; i++) { U32(); t.ColumnFlags.Add(U16()); t.Columns.Add(TypeInfo()); BVarChar(); }
                    for (byte tok; (tok = U8()) != 0;) // optional TVP_ORDER_UNIQUE / TVP_COLUMN_ORDERING
                    {
                        int k = U16();
                        Pos += tok == 0x10 ? k * 3 : k * 2;
                    }
                    break;
                default: throw new NotSupportedException($"TDS type 0x{t.Type:X2} is not supported by the stand-in");
            }
            return t;
        }

        /// <summary>A value as the .NET object handed to MySqlConnector (null for NULL; TVP as JSON text).</summary>
        public object Value(TypeInfo t)
        {
            int len;
            switch (t.Type)
            {
                case T.Null: return null;
                case T.Int1: return U8();
                case T.Bit: return U8() != 0;
                case T.Int2: return I16();
                case T.Int4: return I32();
                case T.Int8: return I64();
                case T.Flt4: return ReadFloat(4);
                case T.Flt8: return ReadFloat(8);
                case T.Money: case T.Money4: return ReadMoney(t.Len);
                case T.DateTim4: case T.DateTime: return ReadDateTime(t.Len);
                case T.Decimal: case T.Numeric: case T.DecimalN: case T.NumericN:
                    return (len = U8()) == 0 ? null : (object)ReadDecimal(len, t.Scale);
                case T.IntN:
                    len = U8();
                    return len == 0 ? null : len == 1 ? U8() : len == 2 ? I16() : len == 4 ? I32() : (object)I64();
                case T.BitN: return U8() == 0 ? null : (object)(U8() != 0);
                case T.FltN: return (len = U8()) == 0 ? null : ReadFloat(len);
                case T.MoneyN: return (len = U8()) == 0 ? null : ReadMoney(len);
                case T.DateTimN: return (len = U8()) == 0 ? null : ReadDateTime(len);
                case T.Guid: return U8() == 0 ? null : (object)new Guid(Bytes(16));
                case T.DateN: return U8() == 0 ? null : (object)new DateTime(0).AddDays(UInt(3));
                case T.TimeN: return (len = U8()) == 0 ? null : (object)new TimeSpan(ReadTicks(len, t.Scale));
                case T.DateTime2N:
                    if ((len = U8()) == 0) return null;
                    { long ticks = ReadTicks(len - 3, t.Scale); return new DateTime(0).AddDays(UInt(3)).AddTicks(ticks); }
                case T.DateTimeOffsetN:
                    if ((len = U8()) == 0) return null;
                    {
                        long ticks = ReadTicks(len - 5, t.Scale); var utc = new DateTime(0).AddDays(UInt(3)).AddTicks(ticks);
                        var off = TimeSpan.FromMinutes(I16());
                        return new DateTimeOffset(utc + off, off).DateTime; // wall-clock time at its own offset
                    }
                case T.Text: case T.NText: case T.Image:
                    if ((len = I32()) < 0) return null;
                    return Decode(t, Bytes(len));
                case T.Variant:
                    if ((len = I32()) == 0) return null;
                    throw new NotSupportedException("sql_variant parameters are not supported by the stand-in");
                case T.Tvp: return TvpJson(t);
                default:
                    byte[] data;
                    if (t.IsPlp) data = ReadPlp();
                    else { len = U16(); data = len == 0xFFFF ? null : Bytes(len); }
                    return data == null ? null : Decode(t, data);
            }
        }

        static object Decode(TypeInfo t, byte[] data)
        {
            if (t.Type == T.BigVarBin || t.Type == T.BigBinary || t.Type == T.Image) return data;
            if (t.Type == T.NVarChar || t.Type == T.NChar || t.Type == T.NText || t.Type == T.Xml)
            {
                var s = Encoding.Unicode.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
            return CodePage(t.Collation).GetString(data);
        }

        static Encoding CodePage(byte[] collation)
        {
            int lcid = collation == null ? 0x409 : (collation[0] | collation[1] << 8 | (collation[2] & 0x0F) << 16);
            try { return Encoding.GetEncoding(new CultureInfo(lcid).TextInfo.ANSICodePage); }
            catch { return Encoding.GetEncoding(1252); }
        }

        byte[] ReadPlp()
        {
            ulong total = U64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            for (int chunk; (chunk = I32()) != 0;) { ms.Write(b, Pos, chunk); Pos += chunk; }
            return ms.ToArray();
        }

        object ReadFloat(int len) => len == 4 ? (object)BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
        object ReadMoney(int len) => len == 4 ? I32() / 10000m : (((long)I32() << 32) | U32()) / 10000m;

        object ReadDateTime(int len)
        {
            if (len == 4) { int days = U16(), mins = U16(); return new DateTime(1900, 1, 1).AddDays(days).AddMinutes(mins); }
            int d = I32(); uint ticks300 = U32();
            return new DateTime(1900, 1, 1).AddDays(d).AddTicks((long)Math.Round(ticks300 * 10000000.0 / 300));
        }

        decimal ReadDecimal(int len, byte scale)
        {
            bool positive = U8() == 1;
            var mag = new BigInteger(Bytes(len - 1).Concat0());
            for (; scale > 28 || mag >= BigInteger.One << 96; scale--) mag /= 10; // beyond System.Decimal: drop digits
            var b = new byte[13]; mag.ToByteArray().CopyTo(b, 0);
            return new decimal(BitConverter.ToInt32(b, 0), BitConverter.ToInt32(b, 4), BitConverter.ToInt32(b, 8), !positive, scale);
        }

        long ReadTicks(int len, byte scale) => (long)UInt(len) * (long)Math.Pow(10, 7 - scale);

        /// <summary>TVP rows as JSON: [[col1, col2, ...], ...] in column order.</summary>
        string TvpJson(TypeInfo t)
        {
            var sb = new StringBuilder("[");
            for (bool first = true; U8() == 0x01; first = false)
            {
                sb.Append(first ? "[" : ",[");
                for (int i = 0; i < t.Columns.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    // A column flagged 0x200 (default) sends no data in the row and is given null
                    // here, whereas SQL Server fills such a column from the default declared in
                    // the table type.
                    Json.Append(sb, (t.ColumnFlags[i] & 0x200) != 0 ? null : Value(t.Columns[i]));
                }
                sb.Append(']');
            }
            return sb.Append(']').ToString();
        }
    }

    static class Json
    {
        public static void Append(StringBuilder sb, object v)
        {
            var inv = CultureInfo.InvariantCulture;
            switch (v)
            {
                case null: sb.Append("null"); break;
                case bool b: sb.Append(b ? "1" : "0"); break;
                case double d: if (double.IsNaN(d) || double.IsInfinity(d)) sb.Append("null"); else sb.Append(d.ToString("R", inv)); break;
                case float f: Append(sb, double.Parse(f.ToString("R", inv), inv)); break;
                case decimal m: sb.Append(m.ToString(inv)); break;
                case byte _: case short _: case int _: case long _: sb.Append(Convert.ToString(v, inv)); break;
                case DateTime dt: Str(sb, dt.ToString("yyyy-MM-dd HH:mm:ss", inv)); break;
                case TimeSpan ts: Str(sb, ts.ToString("hh\\:mm\\:ss", inv)); break;
                case byte[] bytes: Str(sb, Convert.ToBase64String(bytes)); break;
                default: Str(sb, Convert.ToString(v, inv)); break;
            }
        }

        static void Str(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                if (c == '"' || c == '\\') sb.Append('\\').Append(c);
                else if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                else sb.Append(c);
            }
            sb.Append('"');
        }
    }

    /// <summary>Writes TYPE_INFO and values (little-endian) for COLMETADATA, ROW and RETURNVALUE.</summary>
    static class Enc
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void BVarChar(BinaryWriter w, string s)
        {
            if (s.Length > 255) s = s.Substring(0, 255);
            w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s));
        }

        public static void UsVarChar(BinaryWriter w, string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        /// <summary>The type to answer in for a client's declared parameter type (nullable, unicode strings).</summary>
        public static TypeInfo Answerable(TypeInfo t)
        {
            switch (t.Type)
            {
                case T.Int1: case T.Int2: case T.Int4: case T.Int8: return new TypeInfo { Type = T.IntN, Len = t.Len };
                case T.Bit: return new TypeInfo { Type = T.BitN, Len = 1 };
                case T.Flt4: case T.Flt8: return new TypeInfo { Type = T.FltN, Len = t.Len };
                case T.Money: case T.Money4: return new TypeInfo { Type = T.MoneyN, Len = t.Len };
                case T.DateTim4: case T.DateTime: return new TypeInfo { Type = T.DateTimN, Len = t.Len };
                case T.Decimal: case T.Numeric: return new TypeInfo { Type = T.DecimalN, Len = 17, Prec = t.Prec, Scale = t.Scale };
                // Declared varchar and char output parameters are answered as nvarchar here, and
                // text, ntext, sql_variant, NULL-typed and table-valued parameters as
                // nvarchar(max). SQL Server answers a RETURNVALUE in the parameter's own declared
                // type.
                case T.BigVarChr: case T.BigChar: case T.NVarChar: case T.NChar: case T.Text: case T.NText: case T.Null: case T.Variant: case T.Tvp:
                    int bytes = t.Len * (t.Type == T.BigVarChr || t.Type == T.BigChar ? 2 : 1);
                    bool max = t.IsPlp || bytes == 0 || bytes > 8000 || !(t.Type == T.BigVarChr || t.Type == T.BigChar || t.Type == T.NVarChar || t.Type == T.NChar);
                    return new TypeInfo { Type = T.NVarChar, Len = max ? 0xFFFF : bytes, Collation = TypeInfo.DefaultCollation };
                case T.Image: return new TypeInfo { Type = T.BigVarBin, Len = 0xFFFF };
                default: return t;
            }
        }

        public static void Type(BinaryWriter w, TypeInfo t)
        {
            w.Write(t.Type);
            switch (t.Type)
            {
                case T.Guid: case T.IntN: case T.BitN: case T.FltN: case T.MoneyN: case T.DateTimN: w.Write((byte)t.Len); break;
                case T.DecimalN: case T.NumericN: w.Write((byte)DecLen(t.Prec)); w.Write(t.Prec); w.Write(t.Scale); break;
                case T.TimeN: case T.DateTime2N: case T.DateTimeOffsetN: w.Write(t.Scale); break;
                case T.NVarChar: case T.NChar: w.Write((ushort)t.Len); w.Write(t.Collation ?? TypeInfo.DefaultCollation); break;
                case T.BigVarBin: case T.BigBinary: w.Write((ushort)t.Len); break;
                case T.Xml: w.Write((byte)0); break;
            }
        }

        static int DecLen(int prec) => prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;

        public static void Value(BinaryWriter w, TypeInfo t, object v)
        {
            if (v == null || v is DBNull)
            {
                if (t.IsPlp) w.Write(ulong.MaxValue);
                else if (t.Type == T.NVarChar || t.Type == T.NChar || t.Type == T.BigVarBin || t.Type == T.BigBinary) w.Write((ushort)0xFFFF);
                else w.Write((byte)0);
                return;
            }
            switch (t.Type)
            {
                case T.IntN:
                    long x = ToLong(v); w.Write((byte)t.Len);
                    if (t.Len == 1) w.Write((byte)x); else if (t.Len == 2) w.Write((short)x); else if (t.Len == 4) w.Write((int)x); else w.Write(x);
                    break;
                case T.BitN: w.Write((byte)1); w.Write((byte)(ToBool(v) ? 1 : 0)); break;
                case T.FltN:
                    double d = v is float f ? double.Parse(f.ToString("R", Inv), Inv) : v is string fs ? double.Parse(fs, Inv) : Convert.ToDouble(v, Inv);
                    if (t.Len == 4) { w.Write((byte)4); w.Write((float)d); } else { w.Write((byte)8); w.Write(d); }
                    break;
                case T.MoneyN:
                    long money = (long)Math.Round(ToDecimal(v) * 10000m);
                    if (t.Len == 4) { w.Write((byte)4); w.Write((int)money); } else { w.Write((byte)8); w.Write((int)(money >> 32)); w.Write((uint)money); }
                    break;
                case T.DecimalN: case T.NumericN:
                    {
                        decimal m = Math.Round(ToDecimal(v), Math.Min((int)t.Scale, 28));
                        var bits = decimal.GetBits(m); int sc = (bits[3] >> 16) & 0xFF;
                        var mag = new BigInteger(new[] { bits[0], bits[1], bits[2] }.ToBytes()) * BigInteger.Pow(10, t.Scale - sc);
                        int len = DecLen(t.Prec); var bytes = mag.ToByteArray(); var outb = new byte[len - 1];
                        Buffer.BlockCopy(bytes, 0, outb, 0, Math.Min(bytes.Length, outb.Length));
                        w.Write((byte)len); w.Write((byte)(m < 0 ? 0 : 1)); w.Write(outb);
                        break;
                    }
                case T.DateTimN:
                    {
                        var dt = ToDate(v);
                        // Dates before 1753 are quietly moved to 1 January 1753, while SQL
                        // Server's datetime stops at 1753 and gives an out-of-range error rather
                        // than clamping.
                        if (dt.Year < 1753) dt = new DateTime(1753, 1, 1);
                        if (t.Len == 4) { w.Write((byte)4); w.Write((ushort)(dt.Date - new DateTime(1900, 1, 1)).Days); w.Write((ushort)dt.TimeOfDay.TotalMinutes); break; }
                        int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                        long t300 = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (t300 >= 300L * 86400) { days++; t300 = 0; }
                        w.Write((byte)8); w.Write(days); w.Write((uint)t300);
                        break;
                    }
                case T.Guid: w.Write((byte)16); w.Write((v is Guid g ? g : v is byte[] gb ? new Guid(gb) : Guid.Parse(ToStr(v))).ToByteArray()); break;
                case T.DateN: w.Write((byte)3); Int(w, (ulong)(ToDate(v).Date - DateTime.MinValue).Days, 3); break;
                case T.TimeN:
                    {
                        var ts = v is TimeSpan tsv ? tsv : ToDate(v).TimeOfDay; int n = TimeLen(t.Scale);
                        w.Write((byte)n); Int(w, (ulong)(ts.Ticks / (long)Math.Pow(10, 7 - t.Scale)), n);
                        break;
                    }
                case T.DateTime2N: case T.DateTimeOffsetN:
                    {
                        var dt = ToDate(v); int n = TimeLen(t.Scale); bool off = t.Type == T.DateTimeOffsetN;
                        if (off && v is DateTimeOffset dto) dt = dto.UtcDateTime;
                        w.Write((byte)(n + (off ? 5 : 3)));
                        Int(w, (ulong)(dt.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - t.Scale)), n);
                        Int(w, (ulong)(dt.Date - DateTime.MinValue).Days, 3);
                        if (off) w.Write((short)(v is DateTimeOffset o ? o.Offset.TotalMinutes : 0));
                        break;
                    }
                case T.NVarChar: case T.NChar: case T.Xml: Bytes(w, t, Encoding.Unicode.GetBytes(ToStr(v))); break;
                case T.BigVarBin: case T.BigBinary: Bytes(w, t, v is byte[] bb ? bb : v is Guid gg ? gg.ToByteArray() : Encoding.UTF8.GetBytes(ToStr(v))); break;
                default: throw new NotSupportedException($"cannot answer in TDS type 0x{t.Type:X2}");
            }
        }

        static void Bytes(BinaryWriter w, TypeInfo t, byte[] data)
        {
            if (t.IsPlp)
            {
                w.Write((ulong)data.Length);
                if (data.Length > 0) { w.Write(data.Length); w.Write(data); }
                w.Write(0);
                return;
            }
            int len = Math.Min(data.Length, t.Len);
            w.Write((ushort)len); w.Write(data, 0, len);
        }

        static int TimeLen(int scale) => scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
        static void Int(BinaryWriter w, ulong v, int n) { for (int i = 0; i < n; i++, v >>= 8) w.Write((byte)v); }

        static long ToLong(object v) => v is bool b ? (b ? 1 : 0) : v is string s ? (long)decimal.Parse(s, Inv) : v is byte[] bs ? long.Parse(Encoding.UTF8.GetString(bs), Inv) : Convert.ToInt64(v, Inv);
        static decimal ToDecimal(object v) => v is string s ? decimal.Parse(s, NumberStyles.Float, Inv) : v is bool b ? (b ? 1 : 0) : Convert.ToDecimal(v, Inv);
        static DateTime ToDate(object v) => v is DateTime d ? d : v is DateTimeOffset o ? o.DateTime : DateTime.Parse(ToStr(v), Inv);

        static bool ToBool(object v)
        {
            if (v is bool b) return b;
            if (v is string || v is byte[]) { var s = ToStr(v).Trim(); return s.Equals("true", StringComparison.OrdinalIgnoreCase) || (decimal.TryParse(s, NumberStyles.Float, Inv, out var n) && n != 0); }
            return Convert.ToDecimal(v, Inv) != 0;
        }

        public static string ToStr(object v)
        {
            switch (v)
            {
                case string s: return s;
                case byte[] b: return Encoding.UTF8.GetString(b);
                case bool bo: return bo ? "1" : "0";
                case DateTime dt: return dt.ToString(dt.TimeOfDay.Ticks % TimeSpan.TicksPerSecond == 0 ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd HH:mm:ss.fffffff", Inv);
                default: return Convert.ToString(v, Inv);
            }
        }

        public static byte[] ToBytes(this int[] ints)
        {
            var r = new byte[ints.Length * 4 + 1]; // trailing 0 keeps BigInteger positive
            for (int i = 0; i < ints.Length; i++) BitConverter.GetBytes(ints[i]).CopyTo(r, i * 4);
            return r;
        }

        public static byte[] Concat0(this byte[] b) { var r = new byte[b.Length + 1]; b.CopyTo(r, 0); return r; }
    }
}
