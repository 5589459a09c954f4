// SQL Server stand-in (see SqlServerStandIn.cs): the TDS wire format, written from the public
// MS-TDS specification. Packets, the tokens the stand-in answers with, and the typed values that
// System.Data.SqlClient sends in RPC parameters and table-valued parameters.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace PrisaZa.Stubs.SqlServer
{
    /// <summary>Column and parameter types the stand-in reads and writes.</summary>
    public enum SqlType { BigInt, Int, SmallInt, Bit, DateTime, Guid, NVarChar }

    /// <summary>A column of a result set: name and type.</summary>
    public sealed class Column
    {
        public readonly string Name;
        public readonly SqlType Type;
        public Column(string name, SqlType type) { Name = name; Type = type; }
    }

    /// <summary>One request message: packet type, reset flag and the joined payload of its packets.</summary>
    internal sealed class TdsMessage
    {
        public byte Type;
        public bool Reset;
        public byte[] Data;
    }

    internal static class Tds
    {
        public const byte SqlBatch = 0x01, Rpc = 0x03, Reply = 0x04, Attention = 0x06, TransactionManager = 0x0E, Login7 = 0x10, PreLogin = 0x12;

        // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409 with the ignore-case/kana/width flags, sort id 52.
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        /// <summary>Reads packets up to the end-of-message bit; null when the client closed.</summary>
        public static TdsMessage ReadMessage(Stream stream)
        {
            var header = new byte[8];
            var body = new MemoryStream();
            var message = new TdsMessage();
            var first = true;
            while (true)
            {
                if (!ReadExactly(stream, header, 8)) return null;
                var length = (header[2] << 8) | header[3];
                var data = new byte[length - 8];
                if (!ReadExactly(stream, data, data.Length)) return null;
                if (first)
                {
                    message.Type = header[0];
                    // Both reset bits set this one flag: 0x08 for a full reset and 0x10 for a
                    // reset that keeps the open transaction. The distinction SQL Server draws
                    // between the two is therefore not kept.
                    message.Reset = (header[1] & 0x18) != 0;
                    first = false;
                }
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            message.Data = body.ToArray();
            return message;
        }

        private static bool ReadExactly(Stream stream, byte[] buffer, int count)
        {
            var read = 0;
            while (read < count)
            {
                int n;
                try { n = stream.Read(buffer, read, count - read); }
                catch (IOException) { return false; }
                catch (ObjectDisposedException) { return false; }
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>Sends a reply split into packets of at most packetSize bytes.</summary>
        public static void WriteMessage(Stream stream, byte type, byte[] data, int packetSize)
        {
            var chunk = packetSize - 8;
            var offset = 0;
            byte packetId = 1;
            do
            {
                var n = Math.Min(chunk, data.Length - offset);
                var last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // Bytes 4-5 (SPID) and 7 (window) stay zero, whereas SQL Server puts the session's
                // SPID in the headers of its replies.
                packet[6] = packetId++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            }
            while (offset < data.Length);
            stream.Flush();
        }
    }

    /// <summary>Little-endian reader over a request payload.</summary>
    internal sealed class TdsReader
    {
        private readonly byte[] data;
        public int Position;
        public TdsReader(byte[] data, int position = 0) { this.data = data; Position = position; }
        public bool AtEnd => Position >= data.Length;
        public byte Byte() => data[Position++];
        public ushort UShort() { var v = BitConverter.ToUInt16(data, Position); Position += 2; return v; }
        public int Int() { var v = BitConverter.ToInt32(data, Position); Position += 4; return v; }
        public uint UInt() { var v = BitConverter.ToUInt32(data, Position); Position += 4; return v; }
        public ulong ULong() { var v = BitConverter.ToUInt64(data, Position); Position += 8; return v; }
        public byte[] Bytes(int n) { var b = new byte[n]; Buffer.BlockCopy(data, Position, b, 0, n); Position += n; return b; }
        public string Unicode(int chars) { var s = Encoding.Unicode.GetString(data, Position, chars * 2); Position += chars * 2; return s; }
        public string BVarChar() => Unicode(Byte());

        /// <summary>Skips ALL_HEADERS at the start of a batch, RPC or transaction request.</summary>
        public void SkipAllHeaders()
        {
            var total = BitConverter.ToInt32(data, Position);
            // Every header is passed over unread, including any transaction descriptor. A
            // transaction the client names there therefore plays no part, unlike in SQL Server.
            Position += total;
        }
    }

    /// <summary>A type as described by TYPE_INFO, enough to read the value that follows.</summary>
    internal sealed class TypeInfo
    {
        public byte Code;
        public int MaxLength;
        public byte Scale;
        public bool Plp;
        public List<TypeInfo> TvpColumns;
        public string TvpTypeName;

        public static TypeInfo Read(TdsReader r)
        {
            var t = new TypeInfo { Code = r.Byte() };
            switch (t.Code)
            {
                case 0x1F: break;                                              // NULLTYPE
                case 0x30: t.MaxLength = 1; break;                             // INT1
                case 0x32: t.MaxLength = 1; break;                             // BIT
                case 0x34: t.MaxLength = 2; break;                             // INT2
                case 0x38: t.MaxLength = 4; break;                             // INT4
                case 0x7F: t.MaxLength = 8; break;                             // INT8
                case 0x3B: t.MaxLength = 4; break;                             // FLT4
                case 0x3E: t.MaxLength = 8; break;                             // FLT8
                case 0x3D: t.MaxLength = 8; break;                             // DATETIME
                case 0x3A: t.MaxLength = 4; break;                             // DATETIM4
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: // GUID, INTN, BITN, FLTN, MONEYN, DATETIMN
                    t.MaxLength = r.Byte(); break;
                case 0x6A: case 0x6C:                                          // DECIMALN, NUMERICN
                    t.MaxLength = r.Byte(); r.Byte(); t.Scale = r.Byte(); break;
                case 0x28: break;                                              // DATEN
                case 0x29: case 0x2A: case 0x2B: t.Scale = r.Byte(); break;    // TIMEN, DATETIME2N, DATETIMEOFFSETN
                case 0xA5: case 0xAD:                                          // BIGVARBIN, BIGBINARY
                    t.MaxLength = r.UShort(); t.Plp = t.MaxLength == 0xFFFF; break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:                    // BIGVARCHR, BIGCHAR, NVARCHAR, NCHAR
                    t.MaxLength = r.UShort(); r.Bytes(5); t.Plp = t.MaxLength == 0xFFFF; break;
                case 0x23: case 0x63:                                          // TEXT, NTEXT
                    t.MaxLength = r.Int(); r.Bytes(5); break;
                case 0x22: t.MaxLength = r.Int(); break;                       // IMAGE
                case 0xF3: ReadTvp(r, t); break;                               // TVP
                // Types not listed here throw, for example XML, UDT or sql_variant parameters,
                // where SQL Server would accept them.
                default: throw new NotSupportedException($"TDS type 0x{t.Code:X2} is not supported by the stand-in.");
            }
            return t;
        }

        private static void ReadTvp(TdsReader r, TypeInfo t)
        {
            var db = r.BVarChar();
            var schema = r.BVarChar();
            var name = r.BVarChar();
            t.TvpTypeName = $"[{schema}].[{name}]";
            t.TvpColumns = new List<TypeInfo>();
            var count = r.UShort();
            if (count != 0xFFFF)
            {
                for (var i = 0; i < count; i++)
                {
                    r.UInt();                   // user type
                    var flags = r.UShort();
                    var column = Read(r);
                    r.BVarChar();               // column name (empty from SqlClient)
                    // A column flagged as default is read as null for every row here, where SQL
                    // Server fills in the default of the table type's column.
                    if ((flags & 0x0200) != 0) column.MaxLength = -1; // default column: no data is sent
                    t.TvpColumns.Add(column);
                }
            }
            // Optional TVP_ORDER_UNIQUE (0x10) and TVP_COLUMN_ORDERING (0x11), then TVP_END_TOKEN.
            while (true)
            {
                var token = r.Byte();
                if (token == 0x00) break;
                var n = r.UShort();
                r.Bytes(token == 0x10 ? n * 3 : n * 2);
            }
        }

        /// <summary>Reads a value of this type (TYPE_VARBYTE); a TVP yields a list of rows.</summary>
        public object ReadValue(TdsReader r)
        {
            if (Code == 0xF3)
            {
                var rows = new List<object[]>();
                while (r.Byte() == 0x01)
                {
                    var row = new object[TvpColumns.Count];
                    for (var i = 0; i < row.Length; i++)
                        row[i] = TvpColumns[i].MaxLength == -1 ? null : TvpColumns[i].ReadValue(r);
                    rows.Add(row);
                }
                return rows;
            }
            if (Plp) return Decode(ReadPlp(r));
            switch (Code)
            {
                case 0x1F: return null;
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E: case 0x3D: case 0x3A:
                    return Decode(r.Bytes(MaxLength));
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    {
                        var n = r.UShort();
                        return n == 0xFFFF ? null : Decode(r.Bytes(n));
                    }
                case 0x23: case 0x63: case 0x22:
                    {
                        var n = r.Int();
                        return n == -1 ? null : Decode(r.Bytes(n));
                    }
                default:
                    {
                        var n = r.Byte();
                        return n == 0 ? null : Decode(r.Bytes(n));
                    }
            }
        }

        private static byte[] ReadPlp(TdsReader r)
        {
            var total = r.ULong();
            if (total == ulong.MaxValue) return null;
            var buffer = new MemoryStream();
            while (true)
            {
                var chunk = (int)r.UInt();
                if (chunk == 0) break;
                var b = r.Bytes(chunk);
                buffer.Write(b, 0, b.Length);
            }
            return buffer.ToArray();
        }

        private object Decode(byte[] b)
        {
            if (b == null) return null;
            switch (Code)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26:
                    switch (b.Length)
                    {
                        case 1: return Code == 0x32 ? (object)(b[0] != 0) : (byte)b[0];
                        case 2: return BitConverter.ToInt16(b, 0);
                        case 4: return BitConverter.ToInt32(b, 0);
                        default: return BitConverter.ToInt64(b, 0);
                    }
                case 0x68: return b[0] != 0;
                case 0x3B: case 0x3E: case 0x6D:
                    return b.Length == 4 ? BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case 0x3D: case 0x3A: case 0x6F:
                    if (b.Length == 4)
                        return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b, 0)).AddTicks(BitConverter.ToUInt32(b, 4) * TimeSpan.TicksPerSecond / 300);
                case 0x24: return new Guid(b);
                case 0x28: return DateFromDays(b, 0);
                case 0x2A:
                    {
                        var timeLength = b.Length - 3;
                        return DateFromDays(b, timeLength).AddTicks(TimeTicks(b, timeLength));
                    }
                case 0x6A: case 0x6C:
                    {
                        var magnitude = 0m;
                        for (var i = b.Length - 1; i >= 1; i--) magnitude = magnitude * 256 + b[i];
                        for (var i = 0; i < Scale; i++) magnitude /= 10;
                        return b[0] == 1 ? magnitude : -magnitude;
                    }
                // Non-Unicode text is always decoded with code page 1252, whatever collation bytes
                // came with the type, while SQL Server uses the code page of the sent collation.
                case 0xA7: case 0xAF: case 0x23: return Encoding.GetEncoding(1252).GetString(b);
                case 0xE7: case 0xEF: case 0x63: return Encoding.Unicode.GetString(b);
                // MONEYN, TIMEN and DATETIMEOFFSETN values reach this branch and come back as raw
                // bytes, where SQL Server would read them as money, time and datetimeoffset
                // values.
                default: return b;
            }
        }

        private static DateTime DateFromDays(byte[] b, int offset) =>
            new DateTime(1, 1, 1).AddDays(b[offset] | (b[offset + 1] << 8) | (b[offset + 2] << 16));

        private long TimeTicks(byte[] b, int length)
        {
            long units = 0;
            for (var i = length - 1; i >= 0; i--) units = (units << 8) | b[i];
            for (var i = Scale; i < 7; i++) units *= 10;
            return units;
        }
    }

    /// <summary>Builds the token stream of one reply.</summary>
    internal sealed class TokenWriter
    {
        public const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdUpdate = 0xC5;
        private readonly MemoryStream buffer = new MemoryStream();
        private readonly BinaryWriter w;

        public TokenWriter() { w = new BinaryWriter(buffer, Encoding.Unicode); }

        public byte[] ToArray() => buffer.ToArray();

        private void BVarChar(string s) { w.Write((byte)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }
        private void USVarChar(string s) { w.Write((ushort)s.Length); w.Write(Encoding.Unicode.GetBytes(s)); }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            var newBytes = Encoding.Unicode.GetBytes(newValue);
            var oldBytes = Encoding.Unicode.GetBytes(oldValue);
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + newBytes.Length + oldBytes.Length));
            w.Write(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void EnvChangeBinary(byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(3 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write((byte)newValue.Length); w.Write(newValue);
            w.Write((byte)oldValue.Length); w.Write(oldValue);
        }

        public void LoginAck(string programName)
        {
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + programName.Length * 2 + 4));
            w.Write((byte)1);                                   // SQL_TSQL
            // TDS 7.4 and server version 15.0.2000 are always reported, whatever version the
            // client asked for in its login, where SQL Server acknowledges a version it and the
            // client share.
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });     // TDS 7.4
            BVarChar(programName);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });          // version 15.0.2000
        }

        public void Error(int number, byte severity, string message, string server)
        {
            Message(0xAA, number, 1, severity, message, server);
        }

        private void Message(byte token, int number, byte state, byte severity, string message, string server)
        {
            w.Write(token);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
            w.Write(number);
            w.Write(state);
            w.Write(severity);
            USVarChar(message);
            BVarChar(server);
            BVarChar("");
            // The line number is always 1, the procedure name is empty, and Error always passes
            // state 1. SQL Server reports the real state, procedure and line of the failing
            // statement.
            w.Write(1);                                         // line number
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(count);
        }

        public void ReturnStatus(int value) { w.Write((byte)0x79); w.Write(value); }

        public void ColumnMetadata(IList<Column> columns)
        {
            w.Write((byte)0x81);
            w.Write((ushort)columns.Count);
            foreach (var c in columns)
            {
                w.Write(0u);                                    // user type
                w.Write((ushort)0x0001);                        // nullable
                TypeInfo(c.Type);
                BVarChar(c.Name);
            }
        }

        public void Row(IList<Column> columns, object[] values)
        {
            w.Write((byte)0xD1);
            for (var i = 0; i < columns.Count; i++) Value(columns[i].Type, values[i]);
        }

        public void ReturnValue(ushort ordinal, string name, SqlType type, object value)
        {
            w.Write((byte)0xAC);
            w.Write(ordinal);
            BVarChar(name);
            w.Write((byte)0x01);                                // output parameter
            w.Write(0u);
            w.Write((ushort)0x0001);
            TypeInfo(type);
            Value(type, value);
        }

        private void TypeInfo(SqlType type)
        {
            switch (type)
            {
                case SqlType.BigInt: w.Write((byte)0x26); w.Write((byte)8); break;
                case SqlType.Int: w.Write((byte)0x26); w.Write((byte)4); break;
                case SqlType.SmallInt: w.Write((byte)0x26); w.Write((byte)2); break;
                case SqlType.Bit: w.Write((byte)0x68); w.Write((byte)1); break;
                case SqlType.DateTime: w.Write((byte)0x6F); w.Write((byte)8); break;
                case SqlType.Guid: w.Write((byte)0x24); w.Write((byte)16); break;
                default: w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Tds.Collation); break;
            }
        }

        private void Value(SqlType type, object value)
        {
            if (type == SqlType.NVarChar)
            {
                if (value == null) { w.Write(ulong.MaxValue); return; }
                var bytes = Encoding.Unicode.GetBytes(Convert.ToString(value));
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { w.Write((uint)bytes.Length); w.Write(bytes); }
                w.Write(0u);
                return;
            }
            if (value == null) { w.Write((byte)0); return; }
            switch (type)
            {
                case SqlType.BigInt: w.Write((byte)8); w.Write(Convert.ToInt64(value)); break;
                case SqlType.Int: w.Write((byte)4); w.Write(Convert.ToInt32(value)); break;
                case SqlType.SmallInt: w.Write((byte)2); w.Write(Convert.ToInt16(value)); break;
                case SqlType.Bit: w.Write((byte)1); w.Write((byte)(Convert.ToBoolean(value) ? 1 : 0)); break;
                case SqlType.Guid: w.Write((byte)16); w.Write(((Guid)value).ToByteArray()); break;
                case SqlType.DateTime:
                    {
                        var d = (DateTime)value;
                        var days = (int)(d.Date - new DateTime(1900, 1, 1)).TotalDays;
                        var ticks = (uint)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        w.Write((byte)8); w.Write(days); w.Write(ticks);
                        break;
                    }
            }
        }
    }
}
