// SQL Server stand-in for this app: a TDS front with PostgreSQL behind.
// It listens on 127.0.0.1 for what System.Data.SqlClient sends (TDS 7.4, no TLS), accepts any login, rewrites the
// T-SQL into PostgreSQL (TSql.cs), runs it through Npgsql and answers in TDS (Tds.cs). It holds no data and no app
// logic: tables, views and the "stored procedures" (functions pro_x(p_a ...)) all live in PostgreSQL; tsql.sql adds
// the T-SQL built-ins and operators (schema "tsql") at start.
// Usage: dotnet SqlServerStandIn.dll [--port 1433] [--pg "Host=..;Database=.."] [--schema ../../db]
//   or env TDS_PORT, TDS_PG, TDS_SCHEMA_DIR, TDS_LOG=1 (log each statement to stderr).
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Npgsql;

static class Program
{
    public static string PgConn;
    public static bool Log = Environment.GetEnvironmentVariable("TDS_LOG") == "1";

    static string Arg(string[] args, string flag, string env, string def)
    {
        int i = Array.IndexOf(args, flag);
        return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env) ?? def;
    }

    static void Main(string[] args)
    {
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        int port = int.Parse(Arg(args, "--port", "TDS_PORT", "1433"));
        string pg = Arg(args, "--pg", "TDS_PG", "Host=127.0.0.1;Port=5432;Username=postgres;Database=postgres");
        string schema = Arg(args, "--schema", "TDS_SCHEMA_DIR", null);

        var files = schema != null && Directory.Exists(schema)
            ? Directory.GetFiles(schema, "*.sql", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToArray() : Array.Empty<string>();
        using (var c = new NpgsqlConnection(pg))
        {
            c.Open();
            new NpgsqlCommand(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "tsql.sql")), c).ExecuteNonQuery();
        }
        foreach (var f in files) TSql.AddNames(TSql.SchemaNames, TSql.Lex(File.ReadAllText(f)));
        PgConn = new NpgsqlConnectionStringBuilder(pg) { SearchPath = "public,tsql,pg_catalog", Options = "-c DateStyle=ISO,DMY" }.ConnectionString;

        var l = new TcpListener(IPAddress.Loopback, port);
        l.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, PostgreSQL: {new NpgsqlConnectionStringBuilder(pg) { Password = null }}");
        while (true)
        {
            var client = l.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }
}

class P { public string Name; public object Value; public bool Out, Default; public int MaxChars; }
class RowSet { public Col[] Cols; public string[] PgNames; public List<object[]> Rows = new(); }
class Proc { public string Name; public string[] ArgNames, Modes, Types; public bool RetSet; public string RetType; }

class Session
{
    readonly TcpClient tcp; readonly NetworkStream ns;
    readonly TdsOut o = new();
    NpgsqlConnection pg;
    int packetSize = 4096; byte packetId;
    bool inTx; long txId;
    static readonly ConcurrentDictionary<string, Proc> Procs = new();
    static readonly HashSet<string> Keywords = new() { "select", "insert", "update", "delete", "with", "set", "declare", "if", "begin", "commit", "rollback", "create", "alter", "drop", "truncate", "merge", "use", "print", "while", "return", "grant", "values", "end", "save", "raiserror", "throw" };

    public Session(TcpClient c) { tcp = c; ns = c.GetStream(); }

    public void Run()
    {
        try
        {
            for (; ; )
            {
                var (type, status, data) = Read();
                if (data == null) break;
                // Only an open transaction is rolled back on a reset request, whereas SQL Server's
                // connection reset also clears other session state, such as temporary tables and
                // SET options.
                if ((status & 0x08) != 0 && inTx) { Pg("rollback"); inTx = false; } // pooled connection reset
                switch (type)
                {
                    case 18: PreLogin(); break;
                    case 16: Login(data); break;
                    case 1: Request(0xFD, () => { var r = new Rd(data); r.SkipAllHeaders(); RunBatch(r.UStr((data.Length - r.P) / 2), null, 0xFD); }); break;
                    case 3: Rpc(data); break;
                    case 14: Request(0xFD, () => Tm(data)); break;
                    case 6: o.Done(0xFD, 0x20, 0, 0); break;
                    default: o.Error(50000, $"TDS packet type {type} not supported"); o.Done(0xFD, 2, 0, 0); break;
                }
                Flush();
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { pg?.Dispose(); tcp.Dispose(); }
    }

    // ---- transport: packets of [type, status, length(BE), spid, packet id, window] ----
    (int, int, byte[]) Read()
    {
        var ms = new MemoryStream(); var h = new byte[8]; int type = 0, status = 0, first = -1;
        do
        {
            if (!Fill(h)) return (0, 0, null);
            type = h[0]; status = h[1];
            if (first < 0) first = status;
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(body)) return (0, 0, null);
            ms.Write(body);
        } while ((status & 1) == 0);
        return (type, first, ms.ToArray());
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r) if ((r = ns.Read(b, n, b.Length - n)) == 0) return false;
        return true;
    }

    void Flush()
    {
        var b = o.Take(); int max = packetSize - 8, i = 0;
        if (b.Length == 0) return;
        do
        {
            int n = Math.Min(max, b.Length - i);
            var h = new byte[] { 4, (byte)(i + n >= b.Length ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, ++packetId, 0 };
            ns.Write(h); ns.Write(b, i, n); i += n;
        } while (i < b.Length);
        ns.Flush();
    }

    // ---- login ----
    void PreLogin()
    {
        var opts = new (int tok, byte[] val)[] { (0, new byte[] { 13, 0, 0x0F, 0xA0, 0, 0 }), (1, new byte[] { 2 /* ENCRYPT_NOT_SUP */ }), (2, new byte[] { 0 }), (4, new byte[] { 0 }) };
        int off = opts.Length * 5 + 1;
        foreach (var (tok, val) in opts) { o.U8(tok); o.U8(off >> 8); o.U8(off); o.U8(0); o.U8(val.Length); off += val.Length; }
        o.U8(0xFF);
        foreach (var (_, val) in opts) o.Raw(val);
    }

    /// <summary>
    /// The user name and password are never read, so every login succeeds once PostgreSQL opens,
    /// whereas SQL Server checks them and answers error 18456 when they fail.
    /// </summary>
    void Login(byte[] d)
    {
        int requested = BitConverter.ToInt32(d, 8);
        int dbOff = BitConverter.ToUInt16(d, 68), dbLen = BitConverter.ToUInt16(d, 70);
        string db = Encoding.Unicode.GetString(d, dbOff, dbLen * 2);
        try { OpenPg(); }
        catch (Exception e) { o.Error(18456, "Login failed: " + e.Message, 14); o.Done(0xFD, 2, 0, 0); return; }
        // The requested database name is only echoed back, and every statement runs against the
        // one PostgreSQL connection string, unlike SQL Server, which switches to that database.
        o.EnvChange(1, db == "" ? "master" : db, "master");
        o.EnvChange(7, TdsOut.Collation, Array.Empty<byte>());
        o.EnvChange(2, "us_english", "");
        o.Token(0xAD, t => { t.U8(1); t.Raw(new byte[] { 0x74, 0, 0, 4 }); t.BVarChar("Microsoft SQL Server"); t.Raw(new byte[] { 13, 0, 0x0F, 0xA0 }); });
        int size = requested is >= 512 and <= 32767 ? requested : 4096;
        o.EnvChange(4, size.ToString(), "4096");
        if ((d[27] & 0x10) != 0) { o.U8(0xAE); o.U8(0xFF); } // FEATUREEXTACK: no features (terminator only)
        o.Done(0xFD, 0, 0, 0);
        Flush();
        packetSize = size;
    }

    void OpenPg()
    {
        if (pg?.State == System.Data.ConnectionState.Open) return;
        pg?.Dispose(); inTx = false;
        pg = new NpgsqlConnection(Program.PgConn);
        pg.Open();
    }

    // ---- requests ----
    void Request(int doneTok, Action a)
    {
        try { OpenPg(); a(); o.Done(doneTok, 0, 0, 0); }
        catch (Exception e) when (e is not IOException)
        {
            var msg = e is PostgresException pe ? pe.MessageText : e.Message;
            if (e is not PostgresException) Console.Error.WriteLine(e.Message);
            // Every failure is reported as error 50000, so clients never see the specific error
            // numbers that SQL Server gives.
            o.Error(50000, msg);
            o.Done(doneTok, 2, 0, 0);
        }
    }

    void Rpc(byte[] data)
    {
        var r = new Rd(data); r.SkipAllHeaders();
        while (r.More)
        {
            int nl = r.U16(); string name;
            // Of the numbered system procedures, only id 10 gets a name (sp_executesql), and any
            // other id goes on as the text "proc id" and its number, whereas SQL Server runs
            // sp_prepare, sp_execute and the rest.
            if (nl == 0xFFFF) { int id = r.U16(); name = id == 10 ? "sp_executesql" : "proc id " + id; }
            else name = r.UStr(nl);
            r.U16();
            var ps = new List<P>();
            while (r.More && data[r.P] is not (0x80 or 0xFF or 0xFE))
            {
                string pn = r.UStr(r.U8()); byte st = r.U8();
                var v = r.TypedValue(out int mc);
                if (v is string s && mc > 0 && s.Length > mc) v = s.Substring(0, mc);
                ps.Add(new P { Name = pn == "" ? null : pn, Out = (st & 1) != 0, Default = (st & 2) != 0, Value = v, MaxChars = mc });
            }
            if (r.More) r.P++;
            Request(0xFE, () =>
            {
                var outs = new (Col, object)?[ps.Count];
                if (Last(name).Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var prms = ps.Skip(2).Where(p => p.Name != null).ToDictionary(p => p.Name.ToLowerInvariant(), p => p.Value);
                    RunBatch(ps[0].Value as string ?? "", prms, 0xFF);
                }
                else outs = CallProc(name, ps, 0xFF, null);
                // The return status is always 0, whereas SQL Server sends the procedure's RETURN
                // value.
                o.U8(0x79); o.I32(0); // RETURNSTATUS 0
                for (int i = 0; i < ps.Count; i++)
                    if (ps[i].Out)
                    {
                        var (c, v) = outs[i] ?? (Col.For(ps[i].Value, ""), ps[i].Value);
                        o.ReturnValue(i, ps[i].Name, c, v);
                    }
            });
        }
    }

    void Tm(byte[] data)
    {
        var r = new Rd(data); r.SkipAllHeaders();
        int type = r.U16();
        string Name() { if (!r.More) return ""; int n = r.U8(); return r.UStr(n); }
        switch (type)
        {
            case 5: BeginTx(); break;                  // TM_BEGIN_XACT
            case 7: Name(); EndTx(true); break;        // TM_COMMIT_XACT
            case 8:                                    // TM_ROLLBACK_XACT (to a savepoint when named)
                { var n = Name(); if (n != "" && inTx) Pg($"rollback to savepoint \"{n}\""); else EndTx(false); break; }
            case 9: Pg($"savepoint \"{Name()}\""); break; // TM_SAVE_XACT
            default: throw new Exception($"transaction request {type} not supported");
        }
    }

    void BeginTx()
    {
        // A nested begin is refused here, whereas SQL Server accepts a nested BEGIN TRANSACTION,
        // counts it in @@TRANCOUNT and commits only at the outermost COMMIT.
        if (inTx) throw new Exception("A transaction is already open on this connection.");
        Pg("begin"); inTx = true; txId++;
        o.EnvChange(8, BitConverter.GetBytes(txId), Array.Empty<byte>());
    }

    void EndTx(bool commit)
    {
        if (!inTx) throw new Exception($"The {(commit ? "COMMIT" : "ROLLBACK")} TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        inTx = false;
        Pg(commit ? "commit" : "rollback");
        o.EnvChange(commit ? 9 : 10, Array.Empty<byte>(), BitConverter.GetBytes(txId));
    }

    // ---- running T-SQL ----
    void RunBatch(string text, Dictionary<string, object> prms, int doneTok)
    {
        var toks = TSql.Lex(text);
        var names = new Dictionary<string, string>();
        TSql.AddNames(names, toks);
        foreach (var st in TSql.Split(toks))
        {
            var sig = st.Where(x => x.K != K.Ws).ToList();
            string f = sig[0].K == K.Word ? sig[0].L : "";
            string s1 = sig.Count > 1 ? sig[1].L : "";
            // SET options other than variable assignment, USE and PRINT are skipped without
            // effect, whereas SQL Server runs them; for example, SET NOCOUNT ON changes nothing
            // here.
            if ((f == "set" && !s1.StartsWith('@')) || f is "use" or "print" || (f == "go" && sig.Count == 1)) continue;
            if (f == "begin" && s1 is "tran" or "transaction") { BeginTx(); continue; }
            if (f is "commit" or "rollback" && sig.Count <= 3 && s1 is "" or "tran" or "transaction" or "work") { EndTx(f == "commit"); continue; }
            if (f is "exec" or "execute" || (sig[0].K is K.Word or K.QId && !Keywords.Contains(f) && !f.StartsWith('@')))
            {
                var (pn, args) = TSql.ParseExec(st, prms);
                CallProc(pn, args.Select(a => new P { Name = a.name, Value = a.value }).ToList(), doneTok, names);
                continue;
            }
            string sql = TSql.Rewrite(st, prms);
            var (set, count) = Guarded(() => Run(sql, names));
            Emit(set, count, doneTok);
        }
    }

    void Emit(RowSet set, long count, int doneTok)
    {
        if (set != null)
        {
            o.ColMetadata(set.Cols);
            foreach (var row in set.Rows) o.Row(set.Cols, row);
            o.Done(doneTok, 0x11, 0xC1, set.Rows.Count);
        }
        else if (count >= 0) o.Done(doneTok, 0x11, 0xC3, count);
        else o.Done(doneTok, 0x01, 0, 0);
    }

    T Guarded<T>(Func<T> f)
    {
        if (!inTx) return f();
        Pg("savepoint tds_stmt");
        try { var r = f(); Pg("release savepoint tds_stmt"); return r; }
        catch { Pg("rollback to savepoint tds_stmt"); throw; }
    }

    void Pg(string sql) { using var c = new NpgsqlCommand(sql, pg); c.ExecuteNonQuery(); }

    (RowSet, long) Run(string sql, Dictionary<string, string> names)
    {
        if (Program.Log) Console.Error.WriteLine("SQL: " + sql);
        try
        {
            using var cmd = new NpgsqlCommand(sql, pg);
            using var r = cmd.ExecuteReader();
            RowSet last = null;
            do { if (r.FieldCount > 0) last = ReadSet(r, names); } while (r.NextResult());
            return (last, last == null ? r.RecordsAffected : 0);
        }
        catch (PostgresException e) { Console.Error.WriteLine($"ERROR {e.MessageText} in: {sql}"); throw; }
    }

    static RowSet ReadSet(NpgsqlDataReader r, Dictionary<string, string> names)
    {
        var schema = r.GetColumnSchema();
        int n = r.FieldCount;
        var rs = new RowSet { Cols = new Col[n], PgNames = new string[n] };
        var free = new bool[n];
        for (int i = 0; i < n; i++)
        {
            uint oid = schema[i].TypeOID;
            var c = rs.Cols[i] = new Col
            {
                Name = TSql.FixName(r.GetName(i), names),
                Ty = oid switch
                {
                    16 => Ty.Bit, 20 or 26 => Ty.I8, 21 => Ty.I2, 23 => Ty.I4, 700 => Ty.F4, 701 => Ty.F8, 1700 or 790 => Ty.Dec,
                    1082 => Ty.Date, 1083 => Ty.Time, 1114 or 1184 => Ty.DateTime, 2950 => Ty.Guid, 17 => Ty.Bin, _ => Ty.Str
                }
            };
            rs.PgNames[i] = r.GetName(i);
            if (c.Ty == Ty.Dec)
            {
                if (schema[i].NumericPrecision is int p and > 0 && schema[i].NumericScale is int s) { c.Prec = (byte)Math.Min(38, p); c.Scale = (byte)s; }
                else free[i] = true;
            }
        }
        while (r.Read())
        {
            var row = new object[n];
            for (int i = 0; i < n; i++)
            {
                if (r.IsDBNull(i)) continue;
                try
                {
                    row[i] = rs.Cols[i].Ty switch
                    {
                        Ty.DateTime => r.GetDateTime(i) is var d && d.Kind == DateTimeKind.Utc ? d.ToLocalTime() : r.GetDateTime(i),
                        Ty.Date => r.GetDateTime(i),
                        Ty.Time => r.GetFieldValue<TimeSpan>(i),
                        Ty.Dec => r.GetDecimal(i),
                        Ty.Str => r.GetValue(i) is var v && v is string str ? str : v is Array a ? "{" + string.Join(",", a.Cast<object>()) + "}" : Convert.ToString(v, CultureInfo.InvariantCulture),
                        _ => r.GetValue(i)
                    };
                }
                catch (Exception e) when (e is InvalidCastException or OverflowException or NotSupportedException) { row[i] = rs.Cols[i].Ty == Ty.Str ? "?" : null; }
                if (free[i] && row[i] is decimal m) rs.Cols[i].Scale = Math.Max(rs.Cols[i].Scale, (byte)((decimal.GetBits(m)[3] >> 16) & 0xFF));
            }
            rs.Rows.Add(row);
        }
        return rs;
    }

    // ---- stored procedures: pro_x(p_a ...) functions ----
    static string Last(string name) => name.Split('.').Last().Trim('[', ']', '"', ' ');

    Proc GetProc(string name)
    {
        return Procs.GetOrAdd(name.ToLowerInvariant(), key =>
        {
            using var c = new NpgsqlCommand(@"select p.proname, coalesce(p.proargnames, '{}'), p.proargmodes::text[],
                array(select format_type(x.t, null) from unnest(coalesce(p.proallargtypes, p.proargtypes::oid[])) with ordinality x(t, n) order by x.n),
                p.proretset, format_type(p.prorettype, null)
                from pg_proc p join pg_namespace n on n.oid = p.pronamespace
                where lower(p.proname) = @n and n.nspname not in ('pg_catalog', 'information_schema', 'tsql') order by p.oid desc limit 1", pg);
            c.Parameters.AddWithValue("n", key);
            using var r = c.ExecuteReader();
            if (!r.Read()) return null;
            return new Proc
            {
                Name = r.GetString(0), ArgNames = (string[])r.GetValue(1), Modes = r.IsDBNull(2) ? null : (string[])r.GetValue(2),
                Types = (string[])r.GetValue(3), RetSet = r.GetBoolean(4), RetType = r.GetString(5)
            };
        });
    }

    // Calls the function for a stored procedure; result sets are emitted; returns the output values per parameter.
    (Col, object)?[] CallProc(string procName, List<P> ps, int doneTok, Dictionary<string, string> names)
    {
        // Only the part after the last dot is kept, so for a name like dbo.x the schema is
        // dropped, whereas SQL Server looks the procedure up in that schema.
        string name = Last(procName);
        var pr = GetProc(name);
        if (pr == null) { Procs.TryRemove(name.ToLowerInvariant(), out _); throw new Exception($"Could not find stored procedure '{name}'."); }
        string Mode(int i) => pr.Modes == null ? "i" : pr.Modes[i];
        var inArgs = Enumerable.Range(0, pr.Types.Length).Where(i => Mode(i) is "i" or "b" or "v").ToList();
        var sb = new StringBuilder($"select * from \"{pr.Name}\"(");
        int pos = 0; string sep = "";
        var argOf = new int[ps.Count];
        for (int k = 0; k < ps.Count; k++)
        {
            var p = ps[k];
            int idx;
            if (p.Name == null)
            {
                if (pos >= inArgs.Count) throw new Exception($"Procedure or function {name} has too many arguments specified.");
                idx = inArgs[pos++];
            }
            else
            {
                string pn = p.Name.TrimStart('@').ToLowerInvariant();
                idx = Array.FindIndex(pr.ArgNames, a => a.ToLowerInvariant() == "p_" + pn);
                if (idx < 0) idx = Array.FindIndex(pr.ArgNames, a => a.ToLowerInvariant() == pn);
                if (idx < 0) throw new Exception($"Procedure or function {name} has no parameter named {p.Name}.");
            }
            argOf[k] = idx;
            if (p.Default || Mode(idx) is "o" or "t") continue;
            sb.Append(sep).Append('"').Append(pr.ArgNames[idx]).Append("\" => ").Append(Conv(p.Value, pr.Types[idx]));
            sep = ", ";
        }
        sb.Append(')');
        string sql = sb.ToString();
        var outs = new (Col, object)?[ps.Count];
        try
        {
            if (pr.RetType == "refcursor")
            {
                var sets = Guarded(() =>
                {
                    bool own = !inTx;
                    if (own) Pg("begin");
                    try
                    {
                        var list = new List<RowSet>();
                        var (cur, _) = Run(sql, names);
                        foreach (var row in cur.Rows)
                            if (row[0] is string cn) list.Add(Run($"fetch all from \"{cn.Replace("\"", "\"\"")}\"", names).Item1);
                        if (own) Pg("commit");
                        return list;
                    }
                    catch { if (own) Pg("rollback"); throw; }
                });
                foreach (var s in sets) Emit(s, 0, doneTok);
            }
            else
            {
                var (set, _) = Guarded(() => Run(sql, names));
                bool outMode = !pr.RetSet && pr.Modes != null && pr.Modes.Any(m => m is "o" or "b");
                if (outMode)
                {
                    var row = set?.Rows.FirstOrDefault();
                    for (int k = 0; k < ps.Count; k++)
                    {
                        if (!ps[k].Out || row == null) continue;
                        int c = Array.FindIndex(set.PgNames, n => n.Equals(pr.ArgNames[argOf[k]], StringComparison.OrdinalIgnoreCase));
                        if (c >= 0) outs[k] = (set.Cols[c], row[c]);
                    }
                }
                else if (pr.RetType != "void" && set != null) Emit(set, 0, doneTok);
            }
        }
        catch (PostgresException e) when (e.SqlState is "42883" or "42725") { Procs.TryRemove(name.ToLowerInvariant(), out _); throw; }
        return outs;
    }

    // A parameter value as a PostgreSQL expression of the function argument's type, with SQL Server's implicit conversions.
    static string Conv(object v, string ty)
    {
        if (v == null || v is DBNull) return "NULL::" + ty;
        bool num = ty is "smallint" or "integer" or "bigint" or "real" or "double precision" or "money" || ty.StartsWith("numeric");
        bool date = ty.StartsWith("timestamp") || ty == "date";
        if (ty == "boolean")
        {
            if (v is bool b) return b ? "true" : "false";
            if (v is string s)
            {
                var l = s.Trim().ToLowerInvariant();
                // Strings such as yes, y, on, no and off also become booleans here, whereas SQL
                // Server converts only numeric strings and TRUE or FALSE to bit.
                return l is "1" or "true" or "t" or "yes" or "y" or "on" ? "true" : l is "" or "0" or "false" or "f" or "no" or "n" or "off" ? "false" : TSql.Lit(s) + "::boolean";
            }
            return v is DateTime or Guid or byte[] ? TSql.Lit(v) + "::boolean" : Convert.ToDecimal(v) != 0 ? "true" : "false";
        }
        if (v is string str && (num || date || ty.StartsWith("time")))
        {
            str = str.Trim();
            if (str == "") return (num ? "0" : date ? "'1900-01-01'" : "'00:00'") + "::" + ty;
            return TSql.Lit(str) + "::" + ty;
        }
        return TSql.Lit(v) + "::" + ty;
    }
}
