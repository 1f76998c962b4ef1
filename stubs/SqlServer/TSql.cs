// T-SQL → PostgreSQL: a token-level rewrite (strings and comments are never touched), statement splitting,
// `exec` parsing, literals for parameter values, and the spelling of result column names.
using System.Globalization;
using System.Text;

enum K { Ws, Str, QId, Word, Num, Op, LP, RP, Comma, Semi }
record struct Tok(K K, string T)
{
    public string L => T.ToLowerInvariant();
    public bool Is(string w) => K == K.Word && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
}

static class TSql
{
    public static List<Tok> Lex(string s)
    {
        var l = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            int j = i + 1;
            if (char.IsWhiteSpace(c)) { while (j < n && char.IsWhiteSpace(s[j])) j++; l.Add(new(K.Ws, " ")); }
            else if (c == '-' && j < n && s[j] == '-') { while (j < n && s[j] != '\n') j++; l.Add(new(K.Ws, " ")); }
            else if (c == '/' && j < n && s[j] == '*') { j = s.IndexOf("*/", j + 1); j = j < 0 ? n : j + 2; l.Add(new(K.Ws, " ")); }
            else if (c == '\'' || (c is 'N' or 'n' && j < n && s[j] == '\''))
            {
                if (c != '\'') j++;
                var sb = new StringBuilder();
                while (j < n)
                {
                    if (s[j] == '\'') { if (j + 1 < n && s[j + 1] == '\'') { sb.Append('\''); j += 2; continue; } j++; break; }
                    sb.Append(s[j++]);
                }
                l.Add(new(K.Str, sb.ToString()));
            }
            else if (c is '[' or '"')
            {
                char close = c == '[' ? ']' : '"';
                var sb = new StringBuilder();
                while (j < n) { if (s[j] == close) { if (j + 1 < n && s[j + 1] == close) { sb.Append(close); j += 2; continue; } j++; break; } sb.Append(s[j++]); }
                l.Add(new(K.QId, sb.ToString()));
            }
            else if (char.IsLetter(c) || c is '_' or '@' or '#')
            {
                while (j < n && (char.IsLetterOrDigit(s[j]) || s[j] is '_' or '@' or '#' or '$')) j++;
                l.Add(new(K.Word, s.Substring(i, j - i)));
            }
            else if (char.IsDigit(c) || (c == '.' && j < n && char.IsDigit(s[j])))
            {
                while (j < n && (char.IsDigit(s[j]) || s[j] == '.' || ((s[j] is 'e' or 'E') && j + 1 < n && (char.IsDigit(s[j + 1]) || s[j + 1] is '-' or '+')))) j += s[j] is 'e' or 'E' ? 2 : 1;
                l.Add(new(K.Num, s.Substring(i, j - i)));
            }
            else if (c == '(') l.Add(new(K.LP, "("));
            else if (c == ')') l.Add(new(K.RP, ")"));
            else if (c == ',') l.Add(new(K.Comma, ","));
            else if (c == ';') l.Add(new(K.Semi, ";"));
            else
            {
                if (j < n && (s.Substring(i, 2) is "<>" or "<=" or ">=" or "!=" or "||" or "::" or "!<" or "!>")) j++;
                l.Add(new(K.Op, s.Substring(i, j - i)));
            }
            i = j;
        }
        return l;
    }

    // Splits a batch into statements: at top-level ';' and where T-SQL starts a new statement without one.
    public static List<List<Tok>> Split(List<Tok> t)
    {
        var res = new List<List<Tok>>();
        var cur = new List<Tok>();
        int depth = 0; string first = null, prev = null; bool values = false;
        void Cut() { if (cur.Any(x => x.K != K.Ws)) res.Add(cur); cur = new List<Tok>(); first = prev = null; values = false; }
        foreach (var k in t)
        {
            if (k.K == K.LP) depth++;
            else if (k.K == K.RP) depth--;
            else if (depth == 0 && k.K == K.Semi) { Cut(); continue; }
            else if (depth == 0 && k.K == K.Word)
            {
                string w = k.L;
                if (first != null)
                {
                    bool cut = w switch
                    {
                        "select" => prev is not ("union" or "all" or "except" or "intersect") && first is not "with" && (first != "insert" || values),
                        "insert" or "delete" or "exec" or "execute" or "declare" => true,
                        "update" => prev != "for",
                        "set" => first is "select" or "insert" or "delete" or "exec" or "execute" or "set",
                        _ => false
                    };
                    if (cut) Cut();
                }
                first ??= w;
                if (w == "values") values = true;
            }
            cur.Add(k);
            if (k.K != K.Ws) prev = k.K == K.Word ? k.L : k.T;
        }
        Cut();
        return res;
    }

    static readonly HashSet<string> Hints = new() { "nolock", "readuncommitted", "rowlock", "updlock", "holdlock", "readpast", "nowait", "readcommitted", "tablock", "paglock", "xlock", "serializable", "repeatableread", "index", "noexpand" };

    // SQL literal for a value; strings stay unknown-typed so PostgreSQL infers the type from context.
    public static string Lit(object v) => v switch
    {
        null or DBNull => "NULL",
        string s => "'" + s.Replace("\0", "").Replace("'", "''") + "'",
        bool b => b ? "'1'" : "'0'",
        DateTime d => "'" + d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'",
        TimeSpan ts => "'" + ts.ToString("c") + "'",
        Guid g => "'" + g + "'",
        byte[] b => "'\\x" + Convert.ToHexString(b) + "'::bytea",
        double d when double.IsNaN(d) || double.IsInfinity(d) => "'" + d.ToString(CultureInfo.InvariantCulture) + "'",
        float or double or decimal or int or long or short or byte => Num(Convert.ToString(v, CultureInfo.InvariantCulture)),
        _ => Lit(Convert.ToString(v, CultureInfo.InvariantCulture))
    };
    static string Num(string s) => s.StartsWith('-') ? "(" + s + ")" : s;

    // T-SQL type name → PostgreSQL type name.
    public static string MapType(string t)
    {
        var m = System.Text.RegularExpressions.Regex.Match(t.Trim().ToLowerInvariant(), @"^([a-z0-9_ ]+?)\s*(?:\((.*)\))?$");
        if (!m.Success) return t;
        string b = m.Groups[1].Value.Trim(), a = m.Groups[2].Value.Replace(" ", "");
        bool n = a.Length > 0 && a != "max";
        return b switch
        {
            "varchar" or "nvarchar" or "char varying" => n ? $"varchar({a})" : "text",
            "char" or "nchar" => n ? $"char({a})" : "text",
            "text" or "ntext" or "sysname" or "xml" => "text",
            "datetime" or "datetime2" or "smalldatetime" => "timestamp",
            "datetimeoffset" => "timestamptz",
            "tinyint" => "smallint",
            "bit" => "boolean",
            "money" or "smallmoney" => "numeric(19,4)",
            "decimal" or "numeric" => n ? $"numeric({a})" : "numeric",
            "float" => "float8",
            "real" => "float4",
            "uniqueidentifier" => "uuid",
            "varbinary" or "binary" or "image" => "bytea",
            _ => t
        };
    }

    static readonly Dictionary<string, string> Styles = new()
    {
        ["0"] = "Mon DD YYYY HH12:MIAM", ["100"] = "Mon DD YYYY HH12:MIAM", ["1"] = "MM/DD/YY", ["101"] = "MM/DD/YYYY", ["2"] = "YY.MM.DD", ["102"] = "YYYY.MM.DD",
        ["3"] = "DD/MM/YY", ["103"] = "DD/MM/YYYY", ["4"] = "DD.MM.YY", ["104"] = "DD.MM.YYYY", ["5"] = "DD-MM-YY", ["105"] = "DD-MM-YYYY",
        ["6"] = "DD Mon YY", ["106"] = "DD Mon YYYY", ["7"] = "Mon DD, YY", ["107"] = "Mon DD, YYYY", ["8"] = "HH24:MI:SS", ["108"] = "HH24:MI:SS",
        ["10"] = "MM-DD-YY", ["110"] = "MM-DD-YYYY", ["11"] = "YY/MM/DD", ["111"] = "YYYY/MM/DD", ["12"] = "YYMMDD", ["112"] = "YYYYMMDD",
        ["13"] = "DD Mon YYYY HH24:MI:SS:MS", ["113"] = "DD Mon YYYY HH24:MI:SS:MS", ["14"] = "HH24:MI:SS:MS", ["114"] = "HH24:MI:SS:MS",
        ["20"] = "YYYY-MM-DD HH24:MI:SS", ["120"] = "YYYY-MM-DD HH24:MI:SS", ["21"] = "YYYY-MM-DD HH24:MI:SS.MS", ["121"] = "YYYY-MM-DD HH24:MI:SS.MS",
        ["23"] = "YYYY-MM-DD", ["126"] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS", ["127"] = "YYYY-MM-DD\"T\"HH24:MI:SS.MS", ["130"] = "DD Mon YYYY HH12:MI:SS:MSAM",
    };

    static readonly Dictionary<string, string> Parts = new()
    {
        ["yy"] = "year", ["yyyy"] = "year", ["year"] = "year", ["qq"] = "quarter", ["q"] = "quarter", ["quarter"] = "quarter",
        ["mm"] = "month", ["m"] = "month", ["month"] = "month", ["dd"] = "day", ["d"] = "day", ["day"] = "day", ["dy"] = "dayofyear", ["y"] = "dayofyear", ["dayofyear"] = "dayofyear",
        ["wk"] = "week", ["ww"] = "week", ["week"] = "week", ["dw"] = "weekday", ["w"] = "weekday", ["weekday"] = "weekday",
        ["hh"] = "hour", ["hour"] = "hour", ["mi"] = "minute", ["n"] = "minute", ["minute"] = "minute", ["ss"] = "second", ["s"] = "second", ["second"] = "second",
        ["ms"] = "millisecond", ["millisecond"] = "millisecond",
    };

    // Rewrites one statement. prms: parameter values by lower-case name ("@id"), substituted as literals.
    public static string Rewrite(List<Tok> t, Dictionary<string, object> prms) => new Rw(t, prms).Range(0, t.Count);

    class Rw
    {
        readonly List<Tok> t; readonly Dictionary<string, object> prms;
        public Rw(List<Tok> t, Dictionary<string, object> prms) { this.t = t; this.prms = prms; }

        int Sig(int i, int end) { while (i < end && t[i].K == K.Ws) i++; return i; }
        int PrevSig(int i, int start) { i--; while (i >= start && t[i].K == K.Ws) i--; return i; }
        int Close(int lp) { int d = 0; for (int i = lp; i < t.Count; i++) { if (t[i].K == K.LP) d++; else if (t[i].K == K.RP && --d == 0) return i; } return t.Count; }
        List<(int a, int b)> Args(int lp, int rp)
        {
            var r = new List<(int, int)>(); int d = 0, s = lp + 1;
            for (int i = lp + 1; i < rp; i++)
            {
                if (t[i].K == K.LP) d++; else if (t[i].K == K.RP) d--;
                else if (d == 0 && t[i].K == K.Comma) { r.Add((s, i)); s = i + 1; }
            }
            if (s < rp || r.Count > 0) r.Add((s, rp));
            return r;
        }
        string Raw(int a, int b) => string.Concat(t.Skip(a).Take(b - a).Select(x => x.K == K.Str ? "'" + x.T + "'" : x.T)).Trim();
        string Str((int a, int b) r) { int i = Sig(r.a, r.b); return i < r.b && t[i].K == K.Str && Sig(i + 1, r.b) == r.b ? t[i].T : null; }

        public string Range(int a, int b)
        {
            var sb = new StringBuilder();
            string limit = null;
            for (int i = a; i < b; i++)
            {
                var k = t[i];
                switch (k.K)
                {
                    case K.Str: sb.Append('\'').Append(k.T.Replace("'", "''")).Append('\''); break;
                    case K.QId:
                        if (k.T.ToLowerInvariant() == "dbo" && Sig(i + 1, b) < b && t[Sig(i + 1, b)].T == ".") { i = Sig(i + 1, b); break; }
                        sb.Append('"').Append(k.T.All(ch => char.IsLetterOrDigit(ch) || ch == '_') ? k.T.ToLowerInvariant() : k.T.Replace("\"", "\"\"")).Append('"');
                        break;
                    case K.LP:
                        {
                            int rp = Close(i);
                            var inner = Args(i, Math.Min(rp, b));
                            // Parenthesized lists made only of known table hints, such as (nolock)
                            // after a table name, are dropped from the output, so the locking
                            // behavior SQL Server gives them has no counterpart here.
                            if (inner.Count > 0 && inner.All(r => Sig(r.a, r.b) < r.b && Hints.Contains(t[Sig(r.a, r.b)].L)) && PrevSig(i, a) >= a && t[PrevSig(i, a)].K is K.Word or K.QId)
                            { i = rp; break; } // table hint: t (nolock)
                            sb.Append('(').Append(Range(i + 1, Math.Min(rp, b))).Append(')');
                            i = rp;
                            break;
                        }
                    case K.Word:
                        i = Word(i, b, a, sb, ref limit);
                        break;
                    default: sb.Append(k.T); break;
                }
            }
            if (limit != null) sb.Append(" limit ").Append(limit);
            return sb.ToString();
        }

        int Word(int i, int b, int a, StringBuilder sb, ref string limit)
        {
            var k = t[i]; string w = k.L;
            int nx = Sig(i + 1, b);
            bool call = nx < b && t[nx].K == K.LP;
            // @@rowcount is always written as the constant 0, whereas SQL Server gives the number
            // of rows the last statement affected; other @@ names except @@identity are copied
            // unchanged.
            if (w.StartsWith("@@")) { sb.Append(w is "@@identity" ? "scope_identity()" : w == "@@rowcount" ? "0" : w); return i; }
            if (w.StartsWith('@') && prms != null && prms.TryGetValue(w, out var pv)) { sb.Append(Lit(pv)); return i; }
            if (w == "dbo" && nx < b && t[nx].T == ".") return nx;
            if (w == "delete" && PrevSig(i, a) < a && nx < b && t[nx].K is K.Word or K.QId && !t[nx].Is("from") && !t[nx].Is("top"))
            { sb.Append(k.T).Append(" from"); return i; } // DELETE without FROM
            if (w == "with" && call)
            {
                int rp = Close(nx);
                if (Args(nx, rp).All(r => Sig(r.a, r.b) < r.b && Hints.Contains(t[Sig(r.a, r.b)].L))) return rp;
            }
            // TOP n PERCENT only skips the PERCENT word and keeps n as a plain row limit, whereas
            // SQL Server returns that percentage of the rows; TOP after anything but SELECT,
            // DISTINCT or ALL, as in DELETE TOP (n), is copied unchanged.
            if (w == "top" && PrevSig(i, a) >= a && t[PrevSig(i, a)].L is "select" or "distinct" or "all")
            {
                if (t[nx].K == K.LP) { int rp = Close(nx); limit = Range(nx + 1, rp); nx = rp; }
                else limit = t[nx].K == K.Word && prms != null && prms.TryGetValue(t[nx].L, out var lv) ? Lit(lv) : t[nx].T;
                int p = Sig(nx + 1, b);
                return p < b && t[p].Is("percent") ? p : nx;
            }
            if (!call) { sb.Append(k.T); return i; }
            int close = Close(nx);
            var args = Args(nx, close);
            string A(int j) => Range(args[j].a, args[j].b).Trim();
            switch (w)
            {
                case "getdate" or "sysdatetime" or "current_timestamp" when args.Count == 0: sb.Append("localtimestamp"); return close;
                case "getutcdate" or "sysutcdatetime" when args.Count == 0: sb.Append("(now() at time zone 'utc')"); return close;
                case "isnull" when args.Count == 2:
                    {
                        int d = Sig(args[1].a, args[1].b);
                        bool intLit = t[d].K == K.Num && !t[d].T.Contains('.') && Sig(d + 1, args[1].b) == args[1].b;
                        sb.Append(Str(args[1]) == "" ? $"coalesce(({A(0)})::text, '')" : intLit ? $"tsql.isnull({A(0)}, {A(1)})" : $"coalesce({A(0)}, {A(1)})");
                    }
                    return close;
                case "iif" when args.Count == 3: sb.Append($"(case when {A(0)} then {A(1)} else {A(2)} end)"); return close;
                case "datediff" or "dateadd" or "datepart" or "datename" when args.Count >= 2:
                    {
                        string part = Raw(args[0].a, args[0].b).Trim('\'').ToLowerInvariant();
                        sb.Append(w).Append("('").Append(Parts.GetValueOrDefault(part, part)).Append('\'');
                        for (int j = 1; j < args.Count; j++) sb.Append(", ").Append(A(j));
                        sb.Append(')');
                        return close;
                    }
                case "cast" when args.Count == 1:
                    {
                        int asAt = -1, d = 0;
                        for (int j = nx + 1; j < close; j++) { if (t[j].K == K.LP) d++; else if (t[j].K == K.RP) d--; else if (d == 0 && t[j].Is("as")) asAt = j; }
                        if (asAt < 0) break;
                        sb.Append($"cast({Range(nx + 1, asAt).Trim()} as {MapType(Raw(asAt + 1, close))})");
                        return close;
                    }
                case "convert" when args.Count is 2 or 3:
                    {
                        string ty = MapType(Raw(args[0].a, args[0].b)), e = A(1);
                        string style = args.Count == 3 ? Raw(args[2].a, args[2].b) : null;
                        string fmt = style != null ? Styles.GetValueOrDefault(style) : null;
                        var vn = System.Text.RegularExpressions.Regex.Match(ty, @"^varchar\((\d+)\)$");
                        bool str = ty == "text" || vn.Success || ty.StartsWith("char(");
                        string r;
                        if (str && fmt != null) r = $"to_char(({e})::timestamp, '{fmt}')";
                        else if (str) r = $"({e})::text";
                        else if (fmt != null && style is "1" or "101" or "10" or "110" && ty is "timestamp" or "date" && Str(args[1]) != null)
                            r = $"to_timestamp({e}, '{fmt}')::{ty}";
                        else { sb.Append($"cast({e} as {ty})"); return close; }
                        sb.Append(vn.Success ? $"left({r}, {vn.Groups[1].Value})" : r);
                        return close;
                    }
            }
            sb.Append(k.T);
            return i;
        }
    }

    // `exec Name a, @p = 'x'` or a bare `Name a, b` → proc name and its arguments (null name: positional).
    public static (string name, List<(string name, object value)> args) ParseExec(List<Tok> t, Dictionary<string, object> prms)
    {
        var s = t.Where(x => x.K != K.Ws).ToList();
        int i = 0;
        if (s[0].Is("exec") || s[0].Is("execute")) i++;
        if (i + 2 < s.Count && s[i].K == K.Word && s[i].T.StartsWith('@') && s[i + 1].T == "=") i += 2; // exec @rc = proc
        string name = "";
        while (i < s.Count && s[i].K is K.Word or K.QId) { name += s[i++].T; if (i < s.Count && s[i].T == ".") name += s[i++].T; else break; }
        var args = new List<(string, object)>();
        while (i < s.Count)
        {
            string an = null;
            if (s[i].K == K.Word && s[i].T.StartsWith('@') && i + 1 < s.Count && s[i + 1].T == "=") { an = s[i].T; i += 2; }
            var v = s[i]; object val; bool skip = false;
            if (v.K == K.Str) val = v.T;
            else if (v.K == K.Num) val = decimal.Parse(v.T, NumberStyles.Float, CultureInfo.InvariantCulture);
            else if (v.T == "-" && i + 1 < s.Count && s[i + 1].K == K.Num) val = -decimal.Parse(s[++i].T, NumberStyles.Float, CultureInfo.InvariantCulture);
            else if (v.Is("null")) val = null;
            else if (v.Is("default")) { val = null; skip = true; }
            else if (v.K == K.Word && v.T.StartsWith('@') && prms != null && prms.TryGetValue(v.L, out var pv)) val = pv;
            else throw new Exception($"exec: unsupported argument '{v.T}'");
            i++;
            while (i < s.Count && s[i].K != K.Comma) i++; // OUTPUT etc.
            i++;
            if (!skip) args.Add((an, val));
        }
        return (name, args);
    }

    // Names: result columns come back from PostgreSQL in lower case; give them the spelling the query or the schema uses.
    public static readonly Dictionary<string, string> SchemaNames = new();
    public static void AddNames(Dictionary<string, string> d, IEnumerable<Tok> toks)
    {
        foreach (var k in toks)
        {
            if (k.K is not (K.Word or K.QId) || k.T.Length == 0 || k.T[0] == '@') continue;
            string l = k.T.ToLowerInvariant();
            if (!d.TryGetValue(l, out var cur) || (cur == l && k.T != l)) d[l] = k.T;
        }
    }
    public static string FixName(string col, Dictionary<string, string> q)
    {
        if (col == "?column?") return "";
        if (col != col.ToLowerInvariant()) return col;
        string a = null, b = null;
        q?.TryGetValue(col, out a); SchemaNames.TryGetValue(col, out b);
        return a != null && a != col ? a : b != null && b != col ? b : a ?? col;
    }
}
