// A stand-in for SQL Server for runs and tests: a TDS 7.4 listener on 127.0.0.1:1433 in front of PostgreSQL.
// Login, SQL batches, RPC sp_executesql and transaction requests as Mono's System.Data.SqlClient sends them;
// the T-SQL goes through TSql.Rewrite to PostgreSQL (127.0.0.1:5432) with the login's user, password and database.
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using Npgsql.Schema;
using NpgsqlTypes;

namespace SqlServerStandIn;

static class Program
{
    // No argument: listen. "--load FILE [user password database]": run a T-SQL file (batches between lines GO)
    // through the same rewriting straight into PostgreSQL; the exit code is the number of failed statements.
    static int Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        if (args.Length >= 2 && args[0] == "--load")
            return Session.Load(args[1], args.ElementAtOrDefault(2) ?? "iris", args.ElementAtOrDefault(3) ?? "iris", args.ElementAtOrDefault(4) ?? "Security");
        var listener = new TcpListener(IPAddress.Loopback, 1433);
        listener.Start();
        Log("listening on 127.0.0.1:1433");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client).Run()) { IsBackground = true }.Start();
        }
    }

    internal static void Log(string text) => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + text);
}

// Token stream of one response (little-endian, UTF-16 text).
class Tokens
{
    internal readonly MemoryStream Buf = new MemoryStream();
    internal void B(int b) => Buf.WriteByte((byte)b);
    internal void U16(int v) { B(v); B(v >> 8); }
    internal void I32(int v) { U16(v); U16(v >> 16); }
    internal void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    internal void Bytes(byte[] b) => Buf.Write(b);
    internal void BVarchar(string s) { B(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    internal void UsVarchar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    internal void Sized(int token, Action<Tokens> body)
    {
        var t = new Tokens();
        body(t);
        B(token); U16((int)t.Buf.Length); Bytes(t.Buf.ToArray());
    }

    internal void EnvChange(int type, string now, string before) => Sized(0xE3, t => { t.B(type); t.BVarchar(now); t.BVarchar(before); });
    internal void EnvChange(int type, byte[] now, byte[] before) =>
        Sized(0xE3, t => { t.B(type); t.B(now.Length); t.Bytes(now); t.B(before.Length); t.Bytes(before); });
    internal void Error(int number, int severity, string message) =>
        Sized(0xAA, t => { t.I32(number); t.B(1); t.B(severity); t.UsVarchar(message); t.BVarchar("STANDIN"); t.BVarchar(""); t.I32(1); });
    internal void Done(int token, int status, int command, long rows) { B(token); U16(status); U16(command); I64(rows); }
}

class Session
{
    const int DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF, MORE = 1, ERROR = 2, COUNT = 0x10;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // SQL_Latin1_General_CP1_CI_AS
    static readonly byte[] None = new byte[0];
    // Original spellings of the identifiers that CREATE/ALTER statements named, per database (kept in sqlserver_standin.names).
    static readonly ConcurrentDictionary<string, ConcurrentDictionary<string, string>> AllNames = new();

    readonly TcpClient client;
    readonly NetworkStream net;
    int packetSize = 4096;
    NpgsqlConnection pg;
    NpgsqlTransaction tx;
    long txId;
    string database;
    ConcurrentDictionary<string, string> names;
    bool namesStored;

    internal Session(TcpClient c) { client = c; net = c?.GetStream(); }

    internal static int Load(string file, string user, string password, string database)
    {
        var s = new Session(null) { database = database };
        s.pg = PgConnection(user, password, database);
        s.pg.Open();
        s.LoadNames();
        int errors = s.Execute(File.ReadAllText(file), new(), new Tokens(), false);
        Program.Log($"loaded {file}: {errors} failed statement(s)");
        return errors;
    }

    static NpgsqlConnection PgConnection(string user, string password, string database) => new(new NpgsqlConnectionStringBuilder
    {
        Host = "127.0.0.1", Port = 5432, Username = user, Password = password, Database = database,
        Timezone = TimeZoneInfo.Local.Id   // GETDATE() is the server machine's local time
    }.ConnectionString);

    internal void Run()
    {
        try
        {
            while (true)
            {
                byte[] msg = Read(out int type, out int status);
                if (msg == null) break;
                if ((status & 0x08) != 0 && tx != null) { tx.Rollback(); tx = null; }   // pooled connection reset
                var t = new Tokens();
                try
                {
                    switch (type)
                    {
                        case 0x12: Prelogin(t); break;
                        case 0x10: if (!Login(msg, t)) { Send(t); return; } break;
                        case 0x01: int h = BitConverter.ToInt32(msg, 0); Execute(Encoding.Unicode.GetString(msg, h, msg.Length - h), new(), t, false); break;
                        case 0x03: Rpc(msg, t); break;
                        case 0x0E: TransactionRequest(msg, t); break;
                        // Attention only gets its acknowledgement. Requests run one at a time on
                        // this thread, so the batch it meant to cancel has already finished; SQL
                        // Server would stop a running batch.
                        case 0x06: t.Done(DONE, 0x20, 0, 0); break;
                        default: t.Error(50000, 16, "Unsupported request type " + type); t.Done(DONE, ERROR, 0, 0); break;
                    }
                }
                catch (Exception e)
                {
                    Program.Log("request failed: " + e);
                    t = new Tokens();
                    t.Error(50000, 16, e.Message);
                    t.Done(DONE, ERROR, 0, 0);
                }
                Send(t);
            }
        }
        catch (Exception e) { Program.Log("connection ended: " + e.Message); }
        finally { pg?.Dispose(); client.Close(); }
    }

    byte[] Read(out int type, out int status)
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        type = status = 0;
        do
        {
            if (!Fill(h)) return null;
            if (ms.Length == 0) { type = h[0]; status = h[1]; }
            var body = new byte[((h[2] << 8) | h[3]) - 8];
            if (!Fill(body)) return null;
            ms.Write(body);
        } while ((h[1] & 1) == 0);
        return ms.ToArray();
    }

    bool Fill(byte[] b)
    {
        for (int n = 0, r; n < b.Length; n += r)
            if ((r = net.Read(b, n, b.Length - n)) <= 0) return false;
        return true;
    }

    void Send(Tokens t)
    {
        byte[] data = t.Buf.ToArray();
        int off = 0, id = 1;
        do
        {
            int n = Math.Min(packetSize - 8, data.Length - off);
            var p = new byte[n + 8];
            p[0] = 4; p[1] = (byte)(off + n >= data.Length ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8); p[6] = (byte)id++;
            Buffer.BlockCopy(data, off, p, 8, n);
            net.Write(p);
            off += n;
        } while (off < data.Length);
    }

    void Prelogin(Tokens t)
    {
        // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS
        byte[][] options = { new byte[] { 16, 0, 0, 0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, None, new byte[] { 0 } };
        int off = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            t.B(i); t.B(off >> 8); t.B(off); t.B(0); t.B(options[i].Length);
            off += options[i].Length;
        }
        t.B(0xFF);
        foreach (byte[] o in options) t.Bytes(o);
    }

    bool Login(byte[] m, Tokens t)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(m, 8), 512, 32767);
        string Field(int at, bool password = false)
        {
            int off = BitConverter.ToUInt16(m, at), len = BitConverter.ToUInt16(m, at + 2) * 2;
            byte[] b = m.AsSpan(off, len).ToArray();
            if (password)
                for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)((x << 4) | (x >> 4)); }
            return Encoding.Unicode.GetString(b);
        }
        string user = Field(40), password = Field(44, true);
        database = Field(68);
        // A login without a database lands in "Security", whereas SQL Server would use the login's
        // default database.
        if (database == "") database = "Security";
        try
        {
            pg = PgConnection(user, password, database);
            pg.Open();
        }
        catch (Exception e)
        {
            Program.Log($"login of '{user}' to '{database}' failed: {e.Message}");
            t.Error(18456, 14, $"Login failed for user '{user}'.");
            t.Done(DONE, ERROR, 0, 0);
            return false;
        }
        LoadNames();
        t.Sized(0xAD, x => { x.B(1); x.Bytes(new byte[] { 0x74, 0, 0, 4 }); x.BVarchar("Microsoft SQL Server"); x.Bytes(new byte[] { 16, 0, 0, 0 }); });
        t.EnvChange(1, database, "master");
        t.EnvChange(7, Collation, None);
        t.EnvChange(2, "us_english", "");
        t.EnvChange(4, packetSize.ToString(), "4096");
        t.Done(DONE, 0, 0, 0);
        return true;
    }

    void LoadNames()
    {
        names = AllNames.GetOrAdd(database, _ => new ConcurrentDictionary<string, string>());
        try
        {
            using var create = new NpgsqlCommand("CREATE SCHEMA IF NOT EXISTS sqlserver_standin; " +
                "CREATE TABLE IF NOT EXISTS sqlserver_standin.names (lower_name text PRIMARY KEY, spelled text NOT NULL)", pg);
            create.ExecuteNonQuery();
        }
        catch (Exception) { }
        try
        {
            using var cmd = new NpgsqlCommand("SELECT lower_name, spelled FROM sqlserver_standin.names", pg);
            using var r = cmd.ExecuteReader();
            while (r.Read()) names[r.GetString(0)] = r.GetString(1);
            namesStored = true;
        }
        catch (Exception e) { Program.Log("names are kept in memory only: " + e.Message); }
    }

    byte[] TxDescriptor() => BitConverter.GetBytes(txId);

    // Runs each statement of a T-SQL batch; each ends with DONE (DONEINPROC inside an RPC).
    int Execute(string batch, List<NpgsqlParameter> args, Tokens t, bool inProc)
    {
        int errors = 0;
        List<string> statements = TSql.Split(batch);
        if (statements.Count == 0 && !inProc) t.Done(DONE, 0, 0, 0);
        for (int i = 0; i < statements.Count; i++)
        {
            int doneToken = inProc ? DONEINPROC : DONE, more = inProc || i < statements.Count - 1 ? MORE : 0;
            bool saved = false;
            try
            {
                string s = statements[i];
                if (Regex.IsMatch(s, @"^BEGIN\s+TRAN(SACTION)?\b", RegexOptions.IgnoreCase))
                {
                    // A second BEGIN TRAN does nothing and keeps no nesting count, so the first
                    // COMMIT ends the whole transaction. SQL Server raises @@TRANCOUNT instead and
                    // commits only at the outermost COMMIT.
                    if (tx == null) { tx = pg.BeginTransaction(); txId++; t.EnvChange(8, TxDescriptor(), None); }
                }
                else if (Regex.IsMatch(s, @"^(COMMIT|ROLLBACK)(\s+(TRAN|TRANSACTION|WORK)\b.*)?$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    bool commit = s.StartsWith("C", StringComparison.OrdinalIgnoreCase);
                    // With no open transaction, COMMIT and ROLLBACK succeed silently, where SQL
                    // Server raises an error. ROLLBACK TRAN with a savepoint name also rolls back
                    // the whole transaction here, not just to the savepoint.
                    if (tx != null) { if (commit) tx.Commit(); else tx.Rollback(); tx = null; t.EnvChange(commit ? 9 : 10, None, TxDescriptor()); }
                }
                else if (!Regex.IsMatch(s, @"^SET\s+\w+(\s*,\s*\w+)*\s+(ON|OFF)$", RegexOptions.IgnoreCase))   // session options: nothing to do
                {
                    if (tx != null) { tx.Save("standin"); saved = true; }
                    Statement(s, args, t, doneToken, more);
                    if (saved) tx.Release("standin");
                    continue;
                }
                // SET statements end here with no further effect, so SET NOCOUNT ON changes
                // nothing and every other statement still reports its row count.
                t.Done(doneToken, more, 0, 0);
            }
            catch (Exception e)
            {
                if (saved) try { tx.Rollback("standin"); } catch (Exception) { }
                int number = 50000;
                string message = e.Message;
                if (e is PostgresException p)
                {
                    message = p.MessageText;
                    // Only these six PostgreSQL SQLSTATEs map to SQL Server error numbers; any
                    // other error becomes 50000, and the severity is always 16.
                    number = p.SqlState switch { "42P01" => 208, "42703" => 207, "23505" => 2627, "42P07" => 2714, "42601" => 102, "22012" => 8134, _ => 50000 };
                }
                Program.Log($"error {number}: {message} in: {statements[i]}");
                t.Error(number, 16, message);
                t.Done(doneToken, more | ERROR, 0, 0);
                errors++;
            }
        }
        return errors;
    }

    void Statement(string tsql, List<NpgsqlParameter> args, Tokens t, int doneToken, int more)
    {
        string sql = TSql.Rewrite(tsql);
        Dictionary<string, string> defined = TSql.IsDefinition(tsql) ? TSql.Identifiers(tsql) : null;
        var nameArgs = new List<NpgsqlParameter>();
        if (defined != null && defined.Count > 0 && namesStored)
        {
            foreach (var kv in defined)
            {
                int i = nameArgs.Count / 2;
                nameArgs.Add(new NpgsqlParameter("standin_lower" + i, kv.Key));
                nameArgs.Add(new NpgsqlParameter("standin_spelled" + i, kv.Value));
            }
            sql += ";\nINSERT INTO sqlserver_standin.names VALUES " +
                string.Join(", ", Enumerable.Range(0, defined.Count).Select(i => $"(@standin_lower{i}, @standin_spelled{i})")) +
                " ON CONFLICT (lower_name) DO UPDATE SET spelled = EXCLUDED.spelled";
        }
        System.Collections.ObjectModel.ReadOnlyCollection<NpgsqlDbColumn> columns = null;
        var rows = new List<object[]>();
        int affected;
        using (var cmd = new NpgsqlCommand(sql, pg, tx))
        {
            foreach (NpgsqlParameter a in args) cmd.Parameters.Add(a.Clone());
            cmd.Parameters.AddRange(nameArgs.ToArray());
            using var r = cmd.ExecuteReader();
            if (r.FieldCount > 0)
            {
                columns = r.GetColumnSchema();
                while (r.Read())
                {
                    var row = new object[r.FieldCount];
                    r.GetValues(row);
                    rows.Add(row);
                }
            }
            r.Close();
            // CREATE and ALTER statements report no row count.
            affected = defined != null ? -1 : r.RecordsAffected;
        }
        if (defined != null)
            foreach (var kv in defined) names[kv.Key] = kv.Value;
        if (columns == null)
        {
            t.Done(doneToken, more | (affected >= 0 ? COUNT : 0), 0, Math.Max(affected, 0));
            return;
        }
        var result = new Tokens();   // complete before it joins the response, so a failure leaves no half result
        WriteResult(result, tsql, columns, rows);
        t.Bytes(result.Buf.ToArray());
        t.Done(doneToken, more | COUNT, 0xC1, rows.Count);
    }

    void WriteResult(Tokens t, string tsql, IReadOnlyList<NpgsqlDbColumn> columns, List<object[]> rows)
    {
        var kinds = new char[columns.Count];
        var scales = new int[columns.Count];
        t.B(0x81); t.U16(columns.Count);
        for (int i = 0; i < columns.Count; i++)
        {
            NpgsqlDbColumn c = columns[i];
            Type type = c.DataType;
            t.I32(0); t.U16(1);   // user type; flags: nullable
            if (type == typeof(long) && rows.Any(row => row[i] is long n && (n > int.MaxValue || n < int.MinValue))) { kinds[i] = 'l'; t.B(0x26); t.B(8); }
            else if (type == typeof(int) || type == typeof(long) || type == typeof(short)) { kinds[i] = 'i'; t.B(0x26); t.B(4); }   // int8 as INT, as COUNT
            else if (type == typeof(bool)) { kinds[i] = 'b'; t.B(0x68); t.B(1); }
            else if (type == typeof(double) || type == typeof(float)) { kinds[i] = 'f'; t.B(0x6D); t.B(8); }
            else if (type == typeof(decimal))
            {
                // numeric(p,s) keeps its precision and scale; a computed numeric gets the largest scale of its values.
                int scale = c.NumericScale ?? rows.Select(row => row[i] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max();
                int precision = Math.Min(38, c.NumericPrecision ?? 38);
                kinds[i] = 'd'; scales[i] = scale;
                t.B(0x6A); t.B(17); t.B(Math.Max(precision, scale)); t.B(scale);
            }
            else if (type == typeof(DateOnly) || type == typeof(DateTime) && c.DataTypeName == "date") { kinds[i] = 'D'; t.B(0x28); }
            else if (type == typeof(DateTime)) { kinds[i] = 'T'; t.B(0x6F); t.B(8); }
            else { kinds[i] = 's'; t.B(0xE7); t.U16(0xFFFF); t.Bytes(Collation); }   // NVARCHAR(MAX)
            t.BVarchar(TSql.Spelling(tsql, c.ColumnName, c.TableOID != 0, names));
        }
        foreach (object[] row in rows)
        {
            t.B(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object v = row[i];
                bool isNull = v == null || v is DBNull;
                switch (kinds[i])
                {
                    case 'i': if (isNull) t.B(0); else { t.B(4); t.I32(Convert.ToInt32(v)); } break;
                    case 'l': if (isNull) t.B(0); else { t.B(8); t.I64((long)v); } break;
                    case 'b': if (isNull) t.B(0); else { t.B(1); t.B((bool)v ? 1 : 0); } break;
                    case 'f': if (isNull) t.B(0); else { t.B(8); t.I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); } break;
                    case 'd': if (isNull) t.B(0); else WriteDecimal(t, (decimal)v, scales[i]); break;
                    case 'D':
                        if (isNull) t.B(0);
                        else { int days = v is DateOnly d ? d.DayNumber : (int)(((DateTime)v).Date - DateTime.MinValue).TotalDays; t.B(3); t.B(days); t.B(days >> 8); t.B(days >> 16); }
                        break;
                    case 'T':
                        if (isNull) { t.B(0); break; }
                        // Every timestamp goes out as DATETIME, so times are rounded to 1/300
                        // second, unlike SQL Server's datetime2 and datetimeoffset types.
                        DateTime dt = (DateTime)v;
                        if (dt.Kind == DateTimeKind.Utc) dt = dt.ToLocalTime();
                        var day = new DateTime(1900, 1, 1);
                        int ticks = (int)Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3);
                        int whole = (int)(dt.Date - day).TotalDays;
                        if (ticks >= 25920000) { ticks = 0; whole++; }
                        t.B(8); t.I32(whole); t.I32(ticks);
                        break;
                    default:
                        // Every type not matched above, such as char, varchar, uuid or time,
                        // arrives here as NVARCHAR(MAX) text, so declared lengths are never
                        // reported.
                        if (isNull) { t.I64(-1); break; }
                        byte[] b = Encoding.Unicode.GetBytes(v is string s ? s : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                        t.I64(b.Length);
                        if (b.Length > 0) { t.I32(b.Length); t.Bytes(b); }
                        t.I32(0);
                        break;
                }
            }
        }
    }

    static void WriteDecimal(Tokens t, decimal v, int scale)
    {
        decimal rounded = Math.Round(Math.Abs(v), scale, MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(rounded);
        var mantissa = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
        mantissa *= BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
        byte[] b = new byte[16];
        mantissa.ToByteArray(isUnsigned: true).CopyTo(b, 0);
        t.B(17); t.B(v < 0 ? 0 : 1); t.Bytes(b);
    }

    void Rpc(byte[] m, Tokens t)
    {
        int p = BitConverter.ToInt32(m, 0);
        int nameLength = BitConverter.ToUInt16(m, p); p += 2;
        string proc;
        if (nameLength == 0xFFFF) { int id = BitConverter.ToUInt16(m, p); p += 2; proc = id == 10 ? "sp_executesql" : "procedure " + id; }
        else { proc = Encoding.Unicode.GetString(m, p, nameLength * 2); p += nameLength * 2; }
        p += 2;   // option flags
        var args = new List<NpgsqlParameter>();
        while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF) args.Add(Parameter(m, ref p));
        // Only sp_executesql runs; any other procedure gets error 2812, where SQL Server would run
        // it.
        if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && !proc.Equals("sys.sp_executesql", StringComparison.OrdinalIgnoreCase) || args.Count == 0)
        {
            t.Error(2812, 16, $"Could not find stored procedure '{proc}'.");
            t.Done(DONEPROC, ERROR, 0, 0);
            return;
        }
        // The second parameter, the declaration list, is skipped. Parameter types come from the
        // TDS type info instead, and output parameters are never sent back.
        Execute(args[0].Value as string ?? "", args.Skip(2).ToList(), t, true);
        // The return status is always 0.
        t.B(0x79); t.I32(0);   // RETURNSTATUS
        t.Done(DONEPROC, 0, 0xE0, 0);
    }

    // One RPC parameter: name, status, TYPE_INFO and value, bound as the Npgsql parameter of that name.
    static NpgsqlParameter Parameter(byte[] m, ref int p)
    {
        int nameLength = m[p++];
        string name = Encoding.Unicode.GetString(m, p, nameLength * 2).TrimStart('@');
        p += nameLength * 2 + 1;
        int type = m[p++];
        object value = null;
        var dbType = NpgsqlDbType.Unknown;   // text as 'unknown': PostgreSQL converts it as the context needs, as SQL Server does
        byte[] data;
        int len;
        switch (type)
        {
            case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3E: case 0x3B: case 0x3D: case 0x3A: case 0x3C: case 0x7A:
                len = type switch { 0x30 or 0x32 => 1, 0x34 => 2, 0x38 or 0x3B or 0x3A or 0x7A => 4, _ => 8 };
                value = Fixed(type, m.AsSpan(p, len).ToArray(), ref dbType); p += len;
                break;
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                p++; len = m[p++];
                if (len > 0) value = Fixed(type, m.AsSpan(p, len).ToArray(), ref dbType);
                else Fixed(type, null, ref dbType);
                p += len;
                break;
            case 0x6A: case 0x6C:
                p += 2; int scale = m[p++]; len = m[p++];
                dbType = NpgsqlDbType.Numeric;
                if (len > 0)
                {
                    var mag = new byte[12];
                    Array.Copy(m, p + 1, mag, 0, Math.Min(12, len - 1));
                    value = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), m[p] == 0, (byte)scale);
                }
                p += len;
                break;
            case 0x28: case 0x29: case 0x2A: case 0x2B:
                int timeScale = type == 0x28 ? 0 : m[p++];
                len = m[p++];
                dbType = type == 0x28 ? NpgsqlDbType.Date : type == 0x29 ? NpgsqlDbType.Time : NpgsqlDbType.Timestamp;
                if (len > 0)
                {
                    int timeBytes = type == 0x28 ? 0 : timeScale <= 2 ? 3 : timeScale <= 4 ? 4 : 5;
                    long time = 0;
                    for (int i = timeBytes - 1; i >= 0; i--) time = (time << 8) | m[p + i];
                    var timeOfDay = TimeSpan.FromTicks(time * (long)Math.Pow(10, 7 - timeScale));
                    if (type == 0x29) value = timeOfDay;
                    else
                    {
                        int d = p + timeBytes, days = m[d] | (m[d + 1] << 8) | (m[d + 2] << 16);
                        DateTime when = DateTime.MinValue.AddDays(days) + timeOfDay;
                        if (type == 0x2B) { when = DateTime.SpecifyKind(when, DateTimeKind.Utc).ToLocalTime(); when = DateTime.SpecifyKind(when, DateTimeKind.Unspecified); }
                        value = type == 0x28 ? when.Date : when;
                    }
                }
                p += len;
                break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                int max = BitConverter.ToUInt16(m, p); p += 2;
                bool binary = type == 0xA5 || type == 0xAD;
                if (!binary) p += 5;
                if (max == 0xFFFF) data = Plp(m, ref p);
                else
                {
                    len = BitConverter.ToUInt16(m, p); p += 2;
                    data = len == 0xFFFF ? null : m.AsSpan(p, len).ToArray();
                    if (data != null) p += len;
                }
                if (binary) { dbType = NpgsqlDbType.Bytea; value = data; }
                else if (data != null) value = (type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(data);
                break;
            case 0x23: case 0x63: case 0x22:
                p += 4;
                if (type != 0x22) p += 5;
                len = BitConverter.ToInt32(m, p); p += 4;
                if (len >= 0)
                {
                    data = m.AsSpan(p, len).ToArray(); p += len;
                    if (type == 0x22) { dbType = NpgsqlDbType.Bytea; value = data; }
                    else value = (type == 0x63 ? Encoding.Unicode : Encoding.GetEncoding(1252)).GetString(data);
                }
                break;
            default:
                // Types not listed above fail the whole request, though SQL Server would accept
                // them.
                throw new NotSupportedException($"parameter @{name}: TDS type 0x{type:X2} is not supported by the stand-in");
        }
        return new NpgsqlParameter(name, dbType) { Value = value ?? DBNull.Value };
    }

    static object Fixed(int type, byte[] b, ref NpgsqlDbType dbType)
    {
        int len = b?.Length ?? 0;
        switch (type)
        {
            case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F:
                dbType = len == 8 || type == 0x7F ? NpgsqlDbType.Bigint : NpgsqlDbType.Integer;
                if (b == null) return null;
                long n = len switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
                return dbType == NpgsqlDbType.Bigint ? n : (object)(int)n;
            case 0x68: case 0x32:
                // bit parameters are passed as the text "1" or "0", not as a bit.
                return b == null ? null : b[0] != 0 ? "1" : "0";   // as 'unknown': fits boolean and integer columns
            case 0x6D: case 0x3E: case 0x3B:
                dbType = NpgsqlDbType.Double;
                return b == null ? null : len == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x6E: case 0x3C: case 0x7A:
                dbType = NpgsqlDbType.Numeric;
                if (b == null) return null;
                long money = len == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4);
                return money / 10000m;
            case 0x6F: case 0x3D: case 0x3A:
                dbType = NpgsqlDbType.Timestamp;
                if (b == null) return null;
                var day = new DateTime(1900, 1, 1);
                if (len == 4) return day.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return day.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
            default:   // uniqueidentifier
                return b == null ? null : new Guid(b).ToString();
        }
    }

    static byte[] Plp(byte[] m, ref int p)
    {
        ulong total = BitConverter.ToUInt64(m, p); p += 8;
        if (total == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(m, p)) != 0; p += chunk) { p += 4; ms.Write(m, p, chunk); }
        p += 4;
        return ms.ToArray();
    }

    // Transaction manager requests (SqlConnection.BeginTransaction, Commit, Rollback, Save).
    void TransactionRequest(byte[] m, Tokens t)
    {
        int p = BitConverter.ToInt32(m, 0);
        int request = BitConverter.ToUInt16(m, p); p += 2;
        // The isolation level is skipped, so the transaction runs at PostgreSQL's default level
        // rather than the one requested.
        if (request == 5) p++;   // isolation level; the name's length is in bytes
        string name = p < m.Length ? Encoding.Unicode.GetString(m, p + 1, m[p]) : "";
        switch (request)
        {
            case 5:
                if (tx == null) { tx = pg.BeginTransaction(); txId++; t.EnvChange(8, TxDescriptor(), None); }
                break;
            case 7:
                if (tx != null) { tx.Commit(); tx = null; t.EnvChange(9, None, TxDescriptor()); }
                break;
            case 8:
                if (tx != null && name != "") tx.Rollback(name);
                else if (tx != null) { tx.Rollback(); tx = null; t.EnvChange(10, None, TxDescriptor()); }
                break;
            case 9:
                tx?.Save(name);
                break;
            default:
                t.Error(50000, 16, "Distributed transactions are not supported by the stand-in.");
                t.Done(DONE, ERROR, 0, 0);
                return;
        }
        t.Done(DONE, 0, 0, 0);
    }
}
