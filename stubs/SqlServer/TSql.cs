// A stand-in for SQL Server for runs and tests: turns the T-SQL forms that this product sends into PostgreSQL,
// and recovers the spelling of result column names (PostgreSQL folds unquoted names to lower case).
using System.Text.RegularExpressions;

namespace SqlServerStandIn;

static class TSql
{
    const RegexOptions I = RegexOptions.IgnoreCase;
    // String literals, quoted names and comments: hidden while rewriting (comments are dropped).
    static readonly Regex Quoted = new(@"'(?:[^']|'')*'|""[^""]*""|--[^\n]*|/\*[\s\S]*?\*/");
    static readonly Regex Identifier = new(@"(?<![\w@#\u0001])[A-Za-z_]\w*(?!\w)(?!\s*\()");
    static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "create", "alter", "drop", "table", "view", "add", "column", "as", "select", "from", "where", "and", "or", "not",
        "null", "default", "primary", "key", "unique", "constraint", "references", "foreign", "index", "on", "in", "is",
        "group", "by", "order", "having", "join", "inner", "left", "right", "outer", "cross", "union", "all", "distinct",
        "top", "case", "when", "then", "else", "end", "int", "integer", "bigint", "smallint", "tinyint", "varchar",
        "nvarchar", "char", "nchar", "text", "ntext", "decimal", "numeric", "float", "real", "money", "date", "datetime",
        "time", "bit", "max", "with", "nolock", "dbo", "if", "exists", "asc", "desc", "between", "like", "values", "into",
        "set", "identity", "timestamp"
    };

    static string Mask(string sql, List<string> saved) => Quoted.Replace(sql, m =>
    {
        if (m.Value.StartsWith("--") || m.Value.StartsWith("/*")) return " ";
        saved.Add(m.Value);
        return "\u0001" + (saved.Count - 1) + "\u0002";
    });

    static string Unmask(string sql, List<string> saved) =>
        Regex.Replace(sql, "\u0001(\\d+)\u0002", m => saved[int.Parse(m.Groups[1].Value)]);

    // The statements of a batch: split at ';' and at lines "GO", outside quotes.
    internal static List<string> Split(string batch)
    {
        var saved = new List<string>();
        return Regex.Split(Mask(batch, saved), @";|^\s*GO\s*$", RegexOptions.Multiline | I)
            .Select(s => Unmask(s, saved).Trim()).Where(s => s != "").ToList();
    }

    internal static bool IsDefinition(string statement) => Regex.IsMatch(statement, @"^\s*(CREATE|ALTER)\b", I);

    internal static string Rewrite(string statement)
    {
        var saved = new List<string>();
        string s = Mask(statement, saved);
        s = Regex.Replace(s, @"\[([^\]]*)\]", m => Regex.IsMatch(m.Groups[1].Value, @"^\w+$") ? m.Groups[1].Value : "\"" + m.Groups[1].Value + "\"");
        s = Regex.Replace(s, @"\bWITH\s*\(\s*(NOLOCK|ROWLOCK|XLOCK|UPDLOCK|HOLDLOCK|PAGLOCK|TABLOCKX?|READPAST|NOWAIT)\b[^()]*\)|\(\s*NOLOCK\s*\)", " ", I);
        s = Regex.Replace(s, @"\bdbo\s*\.\s*", "", I);
        Match top = Regex.Match(s, @"^\s*SELECT\s+(DISTINCT\s+)?TOP\s*\(?\s*(\d+)\s*\)?", I);
        if (top.Success) s = "SELECT " + top.Groups[1].Value + s.Substring(top.Length) + " LIMIT " + top.Groups[2].Value;
        s = Regex.Replace(s, @"\bN?VARCHAR\s*\(\s*MAX\s*\)|\bNTEXT\b", "TEXT", I);
        s = Regex.Replace(s, @"\bNVARCHAR\b", "VARCHAR", I);
        s = Regex.Replace(s, @"\bNCHAR\b", "CHAR", I);
        s = Regex.Replace(s, @"\b(SMALL)?DATETIME2?\b", "TIMESTAMP", I);
        s = Regex.Replace(s, @"\bISNULL\s*\(", "COALESCE(", I);
        s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "LOCALTIMESTAMP", I);
        s = Calls(s, "CONVERT", a => a.Count < 2 ? null :
            Regex.IsMatch(a[0], @"^date$", I) ? $"({a[1]})::date" : $"CAST({a[1]} AS {a[0]})");
        s = Calls(s, "CHARINDEX", a => a.Count == 2 ? $"strpos({a[1]}, {a[0]})" : null);
        s = Calls(s, "DATEDIFF", a => a.Count == 3 && Regex.IsMatch(a[0], "^(DAY|DD|D)$", I) ? $"(({a[2]})::date - ({a[1]})::date)" : null);
        return Unmask(s, saved);
    }

    // Replaces each call name(args...) that f turns into text; the last call first, so nested calls work.
    static string Calls(string s, string name, Func<List<string>, string> f)
    {
        foreach (Match call in Regex.Matches(s, @"\b" + name + @"\s*\(", I).Reverse())
        {
            var args = new List<string>();
            int depth = 0, start = call.Index + call.Length, i = start - 1;
            for (; i < s.Length; i++)
            {
                if (s[i] == '(') depth++;
                else if (s[i] == ')' && --depth == 0) break;
                else if (s[i] == ',' && depth == 1) { args.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
            }
            if (i >= s.Length) continue;
            args.Add(s.Substring(start, i - start).Trim());
            string replacement = f(args);
            if (replacement != null) s = s.Substring(0, call.Index) + replacement + s.Substring(i + 1);
        }
        return s;
    }

    // The names of a CREATE/ALTER statement, by their lower-case form.
    internal static Dictionary<string, string> Identifiers(string statement)
    {
        var found = new Dictionary<string, string>();
        foreach (Match m in Identifier.Matches(Mask(statement, new List<string>())))
            if (!Keywords.Contains(m.Value)) found.TryAdd(m.Value.ToLowerInvariant(), m.Value);
        return found;
    }

    // The name a result column gets: as the query's select list spells it, else as the CREATE that made it, else as the
    // rest of the query spells it; a computed column that the query does not name has no name, as in SQL Server.
    internal static string Spelling(string statement, string pgName, bool fromTable, IDictionary<string, string> known)
    {
        if (pgName == "?column?") return "";
        if (pgName != pgName.ToLowerInvariant()) return pgName;
        string s = Mask(statement, new List<string>());
        int depth = 0, from = s.Length;
        foreach (Match token in Regex.Matches(s, @"\(|\)|\bFROM\b", I))
        {
            if (token.Value == "(") depth++;
            else if (token.Value == ")") depth--;
            else if (depth == 0) { from = token.Index; break; }
        }
        var word = new Regex(@"(?<![\w@#\u0001])" + Regex.Escape(pgName) + @"(?!\w)(?!\s*\()", I);
        Match m = word.Match(s.Substring(0, from));
        if (m.Success) return m.Value;
        if (known.TryGetValue(pgName, out string spelled)) return spelled;
        m = word.Match(s);
        return m.Success ? m.Value : fromTable ? pgName : "";
    }
}
