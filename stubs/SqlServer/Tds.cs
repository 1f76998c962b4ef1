// TDS wire format: the token writer (server → client), the reader for request payloads (client → server)
// and the mapping of values to SQL Server column types. Written from [MS-TDS].
using System.Globalization;
using System.Numerics;
using System.Text;

// How a value is sent to the client: the SQL Server type chosen for a result column / return value.
enum Ty { I1, I2, I4, I8, Bit, F4, F8, Dec, DateTime, Date, Time, Guid, Str, Bin }

class Col
{
    public string Name = "";
    public Ty Ty = Ty.Str;
    public byte Prec = 38, Scale;

    public static Col For(object v, string name) => new Col
    {
        Name = name,
        Ty = v switch
        {
            byte => Ty.I1, short => Ty.I2, int => Ty.I4, long => Ty.I8, bool => Ty.Bit, float => Ty.F4, double => Ty.F8,
            decimal => Ty.Dec, DateTime => Ty.DateTime, Guid => Ty.Guid, byte[] => Ty.Bin, _ => Ty.Str
        },
        Scale = v is decimal d ? (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF) : (byte)0
    };
}

class TdsOut
{
    readonly MemoryStream ms = new();
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS

    public int Length => (int)ms.Length;
    public byte[] Take() { var b = ms.ToArray(); ms.SetLength(0); return b; }
    public void U8(int b) => ms.WriteByte((byte)b);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Raw(byte[] b) => ms.Write(b, 0, b.Length);
    public void BVarChar(string s) { U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }

    // Writes token byte + 2-byte length + body built by f.
    public void Token(int tok, Action<TdsOut> f)
    {
        var t = new TdsOut(); f(t); var b = t.Take();
        U8(tok); U16(b.Length); Raw(b);
    }

    public void EnvChange(int type, byte[] nv, byte[] ov) => Token(0xE3, t => { t.U8(type); t.U8(nv.Length); t.Raw(nv); t.U8(ov.Length); t.Raw(ov); });
    public void EnvChange(int type, string nv, string ov) => Token(0xE3, t => { t.U8(type); t.BVarChar(nv); t.BVarChar(ov); });

    public void Error(int number, string msg, byte cls = 16, string proc = "")
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        // The server name pgtds, the state 1 and the line number 1 are fixed here, while SQL
        // Server reports its own server name and the line in the batch where the error arose.
        Token(0xAA, t => { t.I32(number); t.U8(1); t.U8(cls); t.UsVarChar(msg); t.BVarChar("pgtds"); t.BVarChar(proc); t.I32(1); });
    }

    // DONE (0xFD), DONEPROC (0xFE), DONEINPROC (0xFF). status: 1 more, 2 error, 0x10 count, 0x20 attention.
    public void Done(int tok, int status, int curCmd, long count) { U8(tok); U16(status); U16(curCmd); I64(count); }

    public void TypeInfo(Col c)
    {
        switch (c.Ty)
        {
            case Ty.I1: U8(0x26); U8(1); break;
            case Ty.I2: U8(0x26); U8(2); break;
            case Ty.I4: U8(0x26); U8(4); break;
            case Ty.I8: U8(0x26); U8(8); break;
            case Ty.Bit: U8(0x68); U8(1); break;
            case Ty.F4: U8(0x6D); U8(4); break;
            case Ty.F8: U8(0x6D); U8(8); break;
            case Ty.Dec: U8(0x6A); U8(17); U8(c.Prec); U8(c.Scale); break;
            case Ty.DateTime: U8(0x6F); U8(8); break;
            case Ty.Date: U8(0x28); break;
            case Ty.Time: U8(0x29); U8(7); break;
            case Ty.Guid: U8(0x24); U8(16); break;
            case Ty.Str: U8(0xE7); U16(0xFFFF); Raw(Collation); break; // nvarchar(max), values sent as PLP
            case Ty.Bin: U8(0xA5); U16(0xFFFF); break;                  // varbinary(max)
        }
    }

    public void Value(Col c, object v)
    {
        if (v == null || v is DBNull)
        {
            if (c.Ty is Ty.Str or Ty.Bin) I64(-1); else U8(0);
            return;
        }
        switch (c.Ty)
        {
            case Ty.I1: U8(1); U8(Convert.ToByte(v)); break;
            case Ty.I2: U8(2); U16(Convert.ToInt16(v)); break;
            case Ty.I4: U8(4); I32(Convert.ToInt32(v)); break;
            case Ty.I8: U8(8); I64(Convert.ToInt64(v)); break;
            case Ty.Bit: U8(1); U8(Convert.ToBoolean(v) ? 1 : 0); break;
            case Ty.F4: U8(4); Raw(BitConverter.GetBytes(Convert.ToSingle(v))); break;
            case Ty.F8: U8(8); Raw(BitConverter.GetBytes(Convert.ToDouble(v))); break;
            case Ty.Dec:
                {
                    var d = Convert.ToDecimal(v);
                    int[] bits = decimal.GetBits(d);
                    int sc = (bits[3] >> 16) & 0xFF;
                    var m = (new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64);
                    if (c.Scale >= sc) m *= BigInteger.Pow(10, c.Scale - sc);
                    else m = BigInteger.Divide(m + 5 * BigInteger.Pow(10, sc - c.Scale - 1), BigInteger.Pow(10, sc - c.Scale));
                    var mb = m.ToByteArray(); var buf = new byte[16]; Array.Copy(mb, buf, Math.Min(16, mb.Length));
                    U8(17); U8(d < 0 ? 0 : 1); Raw(buf);
                    break;
                }
            case Ty.DateTime:
                {
                    var dt = (DateTime)v;
                    int days = (dt.Date - new DateTime(1900, 1, 1)).Days;
                    long t300 = (long)Math.Round((dt - dt.Date).Ticks * 300.0 / TimeSpan.TicksPerSecond);
                    if (t300 >= 300L * 86400) { days++; t300 = 0; }
                    U8(8); I32(days); I32((int)t300);
                    break;
                }
            case Ty.Date:
                {
                    int days = (((DateTime)v).Date - DateTime.MinValue).Days;
                    U8(3); U8(days); U16(days >> 8);
                    break;
                }
            case Ty.Time:
                {
                    long t = ((TimeSpan)v).Ticks;
                    U8(5); I32((int)t); U8((int)(t >> 32));
                    break;
                }
            case Ty.Guid: U8(16); Raw(((Guid)v).ToByteArray()); break;
            case Ty.Str: Plp(Encoding.Unicode.GetBytes(v as string ?? Convert.ToString(v, CultureInfo.InvariantCulture))); break;
            case Ty.Bin: Plp((byte[])v); break;
        }
    }

    void Plp(byte[] b)
    {
        I64(b.Length);
        for (int i = 0; i < b.Length; i += 8000)
        {
            int n = Math.Min(8000, b.Length - i);
            I32(n); ms.Write(b, i, n);
        }
        I32(0);
    }

    public void ColMetadata(Col[] cols)
    {
        U8(0x81); U16(cols.Length);
        foreach (var c in cols) { I32(0); U16(0x0001 | 0x0008); TypeInfo(c); BVarChar(c.Name); }
    }

    public void Row(Col[] cols, object[] vals)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Length; i++) Value(cols[i], vals[i]);
    }

    public void ReturnValue(int ordinal, string name, Col c, object v)
    {
        U8(0xAC); U16(ordinal); BVarChar(name); U8(1); I32(0); U16(0x0001); TypeInfo(c); Value(c, v);
    }
}

// Reader over one request payload.
class Rd
{
    readonly byte[] b; public int P;
    public Rd(byte[] b, int p = 0) { this.b = b; P = p; }
    public bool More => P < b.Length;
    public byte U8() => b[P++];
    public int U16() { int v = b[P] | b[P + 1] << 8; P += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(b, P); P += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(b, P); P += 8; return v; }
    public byte[] Bytes(int n) { var r = new byte[n]; Array.Copy(b, P, r, 0, n); P += n; return r; }
    public string UStr(int chars) { var s = Encoding.Unicode.GetString(b, P, chars * 2); P += chars * 2; return s; }
    public void SkipAllHeaders() { if (b.Length >= 4) { int n = I32(); P += n - 4; } }

    // TYPE_INFO followed by a value (RPC parameter). maxChars: declared length of string types (0 = unlimited).
    public object TypedValue(out int maxChars)
    {
        maxChars = 0;
        byte t = U8();
        switch (t)
        {
            case 0x1F: return null;
            case 0x30: return U8();
            case 0x32: return U8() != 0;
            case 0x34: return (short)U16();
            case 0x38: return I32();
            case 0x7F: return I64();
            case 0x3B: return BitConverter.ToSingle(Bytes(4));
            case 0x3E: return BitConverter.ToDouble(Bytes(8));
            case 0x3D: return DateTime8();
            case 0x3A: { int d = U16(), m = U16(); return new DateTime(1900, 1, 1).AddDays(d).AddMinutes(m); }
            case 0x3C: return Money8();
            case 0x7A: return I32() / 10000m;
            case 0x26: case 0x68: case 0x6D: case 0x6F: case 0x6E: case 0x24:
                {
                    U8(); int len = U8();
                    if (len == 0) return null;
                    switch (t)
                    {
                        case 0x26: return len switch { 1 => (object)U8(), 2 => (short)U16(), 4 => I32(), _ => I64() };
                        case 0x68: return U8() != 0;
                        case 0x6D: return len == 4 ? BitConverter.ToSingle(Bytes(4)) : BitConverter.ToDouble(Bytes(8));
                        case 0x6F: if (len == 8) return DateTime8(); { int d = U16(), m = U16(); return new DateTime(1900, 1, 1).AddDays(d).AddMinutes(m); }
                        case 0x6E: return len == 8 ? Money8() : I32() / 10000m;
                        default: return new Guid(Bytes(16));
                    }
                }
            case 0x6A: case 0x6C: case 0x37: case 0x3F:
                {
                    U8(); U8(); int scale = U8(); int len = U8();
                    if (len == 0) return null;
                    bool pos = U8() == 1;
                    var mag = new BigInteger(Bytes(len - 1).Concat(new byte[] { 0 }).ToArray());
                    var d = (decimal)mag / (decimal)Math.Pow(10, scale);
                    return pos ? d : -d;
                }
            case 0x28: { int len = U8(); if (len == 0) return null; return DateTime.MinValue.AddDays(U16() | U8() << 16); }
            case 0x29: case 0x2A: case 0x2B:
                {
                    int scale = U8(), len = U8();
                    if (len == 0) return null;
                    int tl = len - (t == 0x29 ? 0 : 3) - (t == 0x2B ? 2 : 0);
                    long ticks = 0; var tb = Bytes(tl);
                    for (int i = tl - 1; i >= 0; i--) ticks = ticks * 256 + tb[i];
                    for (int i = scale; i < 7; i++) ticks *= 10;
                    if (t == 0x29) return new TimeSpan(ticks);
                    var dt = DateTime.MinValue.AddDays(U16() | U8() << 16).AddTicks(ticks);
                    if (t == 0x2B) { int off = (short)U16(); return dt.AddMinutes(off); }
                    return dt;
                }
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    int max = U16();
                    bool chars = t is 0xE7 or 0xEF or 0xA7 or 0xAF;
                    if (chars) Bytes(5);
                    byte[] data;
                    if (max == 0xFFFF) data = Plp();
                    else { int len = U16(); data = len == 0xFFFF ? null : Bytes(len); maxChars = t is 0xE7 or 0xEF ? max / 2 : max; }
                    if (data == null) return null;
                    if (!chars) return data;
                    // varchar and char values are decoded as Latin-1 whatever collation the five
                    // skipped bytes name, whereas SQL Server uses the code page of that collation.
                    return t is 0xE7 or 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
            case 0x63: case 0x23: case 0x22:
                {
                    I32(); if (t != 0x22) Bytes(5);
                    int len = I32();
                    if (len == -1) return null;
                    var data = Bytes(len);
                    return t == 0x63 ? Encoding.Unicode.GetString(data) : t == 0x23 ? Encoding.Latin1.GetString(data) : data;
                }
            // Type bytes not listed, such as xml or table-valued parameters, which SQL Server
            // accepts as RPC parameters, throw here.
            default: throw new NotSupportedException($"parameter type 0x{t:X2} not supported");
        }
    }

    DateTime DateTime8() { int d = I32(); uint t = (uint)I32(); return new DateTime(1900, 1, 1).AddDays(d).AddTicks((long)Math.Round(t * 10000000.0 / 300 / 10000) * 10000); }
    decimal Money8() { long hi = I32(), lo = (uint)I32(); return (hi << 32 | lo) / 10000m; }

    byte[] Plp()
    {
        long total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
        return ms.ToArray();
    }
}
