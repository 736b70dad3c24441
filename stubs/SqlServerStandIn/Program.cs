// SqlServerStandIn: a stand-in for Microsoft SQL Server, which cannot be had on these machines.
// It speaks the part of the TDS protocol (MS-TDS) that SqlClient uses - PRELOGIN, LOGIN7, SQL
// batches, RPC (sp_executesql and stored procedures) and transaction-manager requests - and runs
// every statement on PostgreSQL through Npgsql, one PostgreSQL connection per TDS session.
//
// Usage: SqlServerStandIn [port] [PostgreSQL host[:port]]
//   port defaults to 1433; the PostgreSQL host defaults to the environment variable
//   STANDIN_PGHOST, else localhost:5432. It listens on the loopback interface only.
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using Npgsql;
using Npgsql.Schema;
using NpgsqlTypes;

static class Program
{
    static void Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int port = args.Length > 0 ? int.Parse(args[0]) : 1433;
        string pg = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("STANDIN_PGHOST") ?? "localhost:5432";
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SqlServerStandIn listening on port {port}, PostgreSQL at {pg}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new Session(client, pg).Run()) { IsBackground = true }.Start();
        }
    }
}

/// <summary>A result set read from PostgreSQL.</summary>
class ResultSet
{
    public string[] Names;
    public TdsType[] Types;
    public List<object[]> Rows = new List<object[]>();
}

/// <summary>One client connection: TDS messages in, PostgreSQL work, TDS tokens out.</summary>
class Session
{
    internal const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
    internal const ushort CmdSelect = 0xC1, CmdOther = 0xC3;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly string pgHost;
    int packetSize = 4096;
    byte packetId;
    NpgsqlConnection conn;
    NpgsqlTransaction tx;
    long txId;

    public Session(TcpClient client, string pgHost)
    {
        this.client = client;
        stream = client.GetStream();
        this.pgHost = pgHost;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                byte[] msg = ReadMessage(out byte type, out byte status);
                if (msg == null) break;
                // A connection reset here only rolls back an open transaction, whereas SQL
                // Server's reset also clears the rest of the session state, such as temporary
                // tables and SET options.
                if ((status & 0x08) != 0 && tx != null)
                {
                    // RESETCONNECTION: a pooled connection is being reused; drop open work.
                    tx.Rollback();
                    tx = null;
                }
                switch (type)
                {
                    case 0x12: PreLogin(); break;
                    case 0x10: if (!Login(msg)) return; break;
                    case 0x01: Batch(msg); break;
                    case 0x03: Rpc(msg); break;
                    case 0x0E: TransactionRequest(msg); break;
                    // Attention only gets a DONE that acknowledges it; messages are handled one at
                    // a time and each is answered in full first, so nothing is cancelled, whereas
                    // SQL Server stops the running batch.
                    case 0x06: { var w = new TdsWriter(); w.Done(0xFD, DoneAttn, 0, 0); Send(w); break; }
                    default: Console.WriteLine($"unsupported TDS message type {type}"); return;
                }
            }
        }
        catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException) { }
        catch (Exception ex) { Console.WriteLine(ex); }
        finally
        {
            tx?.Dispose();
            conn?.Dispose();
            client.Close();
        }
    }

    #region Packets

    byte[] ReadMessage(out byte type, out byte status)
    {
        type = status = 0;
        var data = new MemoryStream();
        bool first = true;
        while (true)
        {
            byte[] header = ReadExactly(8);
            if (header == null) return null;
            if (first) { type = header[0]; status = header[1]; first = false; }
            int length = (header[2] << 8) | header[3];
            byte[] body = ReadExactly(length - 8);
            if (body == null) return null;
            data.Write(body, 0, body.Length);
            if ((header[1] & 0x01) != 0) return data.ToArray();
        }
    }

    byte[] ReadExactly(int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0) return null;
            read += n;
        }
        return buffer;
    }

    void Send(TdsWriter w)
    {
        byte[] data = w.ToArray();
        int offset = 0, chunk = packetSize - 8;
        do
        {
            int n = Math.Min(chunk, data.Length - offset);
            bool last = offset + n >= data.Length;
            byte[] packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(last ? 0x01 : 0x00);
            packet[2] = (byte)((n + 8) >> 8);
            packet[3] = (byte)(n + 8);
            packet[5] = 0x33;
            packet[6] = ++packetId;
            Buffer.BlockCopy(data, offset, packet, 8, n);
            stream.Write(packet, 0, packet.Length);
            offset += n;
        } while (offset < data.Length);
    }

    #endregion

    #region Login

    void PreLogin()
    {
        // VERSION, ENCRYPTION (not supported: the login then goes in clear), INSTOPT, THREADID, MARS.
        byte[][] options = { new byte[] { 15, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
        var w = new TdsWriter();
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.Write((byte)i);
            w.WriteBE((ushort)offset);
            w.WriteBE((ushort)options[i].Length);
            offset += options[i].Length;
        }
        w.Write((byte)0xFF);
        foreach (byte[] o in options) w.Write(o);
        Send(w);
    }

    bool Login(byte[] msg)
    {
        // The client's TDS version is not checked and is echoed back in LOGINACK.
        uint tdsVersion = BitConverter.ToUInt32(msg, 4);
        int requestedSize = BitConverter.ToInt32(msg, 8);
        bool sizeAccepted = requestedSize >= 512 && requestedSize <= 32767;
        string user = LoginString(msg, 40), database = LoginString(msg, 68);
        byte[] pw = new byte[BitConverter.ToUInt16(msg, 46) * 2];
        int pwOffset = BitConverter.ToUInt16(msg, 44);
        for (int i = 0; i < pw.Length; i++)
        {
            byte b = (byte)(msg[pwOffset + i] ^ 0xA5);
            pw[i] = (byte)((b << 4) | (b >> 4));
        }
        string password = Encoding.Unicode.GetString(pw);
        string[] hostPort = pgHost.Split(':');
        // An empty database name falls back to the user name, as PostgreSQL does by default, where
        // SQL Server would use the login's default database; the password is handed to PostgreSQL,
        // which does the checking.
        var csb = new NpgsqlConnectionStringBuilder
        {
            Host = hostPort[0],
            Port = hostPort.Length > 1 ? int.Parse(hostPort[1]) : 5432,
            Username = user,
            Password = password,
            Database = string.IsNullOrEmpty(database) ? user : database,
            SearchPath = "dbo,public",
        };
        var w = new TdsWriter();
        try
        {
            conn = new NpgsqlConnection(csb.ConnectionString);
            conn.Open();
        }
        catch (Exception ex)
        {
            // Any failure to open the PostgreSQL connection, not only a wrong password, is
            // reported as SQL Server's login error 18456.
            Console.WriteLine($"login of '{user}' refused: {ex.Message}");
            w.Error(18456, 14, $"Login failed for user '{user}'.");
            w.Done(0xFD, DoneError, 0, 0);
            Send(w);
            return false;
        }
        w.EnvChange(1, Encoding.Unicode.GetBytes(csb.Database), Encoding.Unicode.GetBytes("master"), true);
        w.EnvChange(7, TdsType.Collation, new byte[0], false);
        var ack = new TdsWriter();
        ack.Write((byte)1);
        ack.WriteBE(tdsVersion);
        ack.BVarChar("SqlServerStandIn");
        // A fixed server version goes into LOGINACK, not the version of a real server.
        ack.Write(new byte[] { 15, 0, 0, 1 });
        w.Write((byte)0xAD);
        w.Write((ushort)ack.Length);
        w.Write(ack.ToArray());
        if (sizeAccepted)
        {
            w.EnvChange(4, Encoding.Unicode.GetBytes(requestedSize.ToString()), Encoding.Unicode.GetBytes(packetSize.ToString()), true);
        }
        w.Done(0xFD, 0, 0, 0);
        Send(w);
        if (sizeAccepted) packetSize = requestedSize;
        return true;
    }

    static string LoginString(byte[] msg, int at)
    {
        int offset = BitConverter.ToUInt16(msg, at), length = BitConverter.ToUInt16(msg, at + 2);
        return Encoding.Unicode.GetString(msg, offset, length * 2);
    }

    #endregion

    #region Requests

    static int SkipAllHeaders(byte[] msg) => BitConverter.ToInt32(msg, 0);

    void Batch(byte[] msg)
    {
        int start = SkipAllHeaders(msg);
        string sql = Encoding.Unicode.GetString(msg, start, msg.Length - start);
        var w = new TdsWriter();
        try
        {
            // The batch text goes to PostgreSQL unchanged, with no translation of T-SQL, so only
            // statements PostgreSQL accepts will run.
            var cmd = new NpgsqlCommand(sql, conn);
            List<ResultSet> sets = Execute(cmd, out long affected);
            foreach (ResultSet set in sets) w.ResultSet(set, 0xFD);
            w.Done(0xFD, affected >= 0 ? DoneCount : (byte)0, CmdOther, affected);
        }
        catch (Exception ex)
        {
            w = ErrorReply(50000, ex, 0xFD);
        }
        Send(w);
    }

    static string Message(Exception ex) => ex is PostgresException pg ? pg.MessageText : ex.Message;

    /// <summary>The reply to a failed request: the error, then a DONE that marks it failed.</summary>
    static TdsWriter ErrorReply(int number, Exception ex, byte doneToken)
    {
        var w = new TdsWriter();
        // Every failure becomes one error of severity 16 carrying the PostgreSQL message text,
        // with the number the caller passes (50000 or 2812), not the number SQL Server would raise
        // for the same fault.
        w.Error(number, 16, Message(ex));
        w.Done(doneToken, DoneError, 0, 0);
        return w;
    }

    void Rpc(byte[] msg)
    {
        var r = new BinaryReader(new MemoryStream(msg));
        r.BaseStream.Position = SkipAllHeaders(msg);
        ushort nameLength = r.ReadUInt16();
        string proc = null;
        int procId = 0;
        if (nameLength == 0xFFFF) procId = r.ReadUInt16();
        else proc = Encoding.Unicode.GetString(r.ReadBytes(nameLength * 2));
        // These flags are read and not acted on.
        r.ReadUInt16(); // option flags
        var names = new List<string>();
        var statuses = new List<byte>();
        var types = new List<TdsType>();
        var values = new List<object>();
        var w = new TdsWriter();
        try
        {
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                byte b = r.ReadByte();
                if (b == 0x80 || b == 0xFF) break; // a second RPC in the batch is not served
                names.Add(Encoding.Unicode.GetString(r.ReadBytes(b * 2)));
                statuses.Add(r.ReadByte());
                TdsType t = TdsType.ReadInfo(r);
                types.Add(t);
                values.Add(t.ReadValue(r));
            }

            List<ResultSet> sets;
            long affected;
            var outputs = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            if (proc == null)
            {
                // Any numbered system procedure other than sp_executesql, such as sp_prepexec, is
                // refused here.
                if (procId != 10) throw new NotSupportedException($"RPC procedure id {procId} is not supported.");
                // sp_executesql: statement, parameter declarations, then the named parameters.
                var cmd = new NpgsqlCommand((string)values[0], conn);
                for (int i = 2; i < values.Count; i++) cmd.Parameters.Add(Parameter(names[i].TrimStart('@'), types[i], values[i]));
                sets = Execute(cmd, out affected);
            }
            else
            {
                sets = CallProcedure(proc, names, types, values, outputs, out affected);
            }
            foreach (ResultSet set in sets) w.ResultSet(set, 0xFF);
            if (affected >= 0) w.Done(0xFF, DoneMore | DoneCount, CmdOther, affected);
            // The return status is always sent as 0, not a value returned by the procedure.
            w.Write((byte)0x79);
            w.Write(0);
            for (int i = 0; i < names.Count; i++)
            {
                if ((statuses[i] & 0x01) == 0) continue;
                outputs.TryGetValue(names[i].TrimStart('@'), out object value);
                w.Write((byte)0xAC);
                w.Write((ushort)i);
                w.BVarChar(names[i]);
                w.Write((byte)0x01);
                w.Write(0);
                w.Write((ushort)0x0001);
                types[i].WriteInfo(w);
                // When PostgreSQL gave back no value for an output parameter, the value the client
                // sent is returned unchanged.
                types[i].WriteValue(w, value ?? values[i]);
            }
            w.Done(0xFE, 0, 0, 0);
        }
        catch (Exception ex)
        {
            // A name that pg_proc cannot resolve gives 2812, the number SQL Server uses for a
            // missing stored procedure.
            w = ErrorReply(ex is KeyNotFoundException ? 2812 : 50000, ex, 0xFE);
        }
        Send(w);
    }

    /// <summary>
    /// A PostgreSQL procedure is CALLed and the row it gives back fills the output parameters; a
    /// function is selected from, its rows come back, and a column named as an output parameter
    /// fills that parameter from the first row.
    /// </summary>
    List<ResultSet> CallProcedure(string proc, List<string> names, List<TdsType> types, List<object> values,
        Dictionary<string, object> outputs, out long affected)
    {
        string name = proc.Replace("[", "").Replace("]", "");
        var look = new NpgsqlCommand("SELECT p.prokind::text, p.proargnames, p.proargmodes::text[] FROM pg_proc p WHERE p.oid = to_regproc($1)", conn);
        look.Parameters.Add(new NpgsqlParameter { Value = name });
        string kind;
        string[] argNames, argModes;
        using (var r = look.ExecuteReader())
        {
            if (!r.Read()) throw new KeyNotFoundException($"Could not find stored procedure '{proc}'.");
            kind = r.GetString(0);
            argNames = r.IsDBNull(1) ? new string[0] : r.GetFieldValue<string[]>(1);
            argModes = r.IsDBNull(2) ? null : r.GetFieldValue<string[]>(2);
        }
        var cmd = new NpgsqlCommand { Connection = conn };
        var args = new List<string>();
        for (int i = 0; i < names.Count; i++)
        {
            string param = names[i].TrimStart('@');
            int index = Array.FindIndex(argNames, a => string.Equals(a, param, StringComparison.OrdinalIgnoreCase));
            string mode = index >= 0 && argModes != null ? argModes[index] : "i";
            if (kind != "p" && (mode == "o" || mode == "t")) continue; // a function's OUT columns are not passed
            cmd.Parameters.Add(Parameter(null, types[i], values[i]));
            args.Add((index >= 0 ? "\"" + argNames[index] + "\"" : param) + " => $" + cmd.Parameters.Count);
        }
        cmd.CommandText = (kind == "p" ? "CALL " : "SELECT * FROM ") + name + "(" + string.Join(", ", args) + ")";
        List<ResultSet> sets = Execute(cmd, out affected);
        if (sets.Count > 0 && sets[0].Rows.Count > 0)
        {
            for (int c = 0; c < sets[0].Names.Length; c++) outputs[sets[0].Names[c]] = sets[0].Rows[0][c];
        }
        // Result sets from a CALL are dropped and no row count is reported, unlike a SQL Server
        // procedure, which passes on its SELECT results.
        if (kind == "p")
        {
            affected = -1;
            return new List<ResultSet>();
        }
        return sets;
    }

    static NpgsqlParameter Parameter(string name, TdsType type, object value)
    {
        var p = new NpgsqlParameter { NpgsqlDbType = type.PgType, Value = value ?? DBNull.Value };
        if (name != null) p.ParameterName = name;
        return p;
    }

    void TransactionRequest(byte[] msg)
    {
        int at = SkipAllHeaders(msg);
        ushort request = BitConverter.ToUInt16(msg, at);
        var w = new TdsWriter();
        byte[] descriptor = BitConverter.GetBytes(txId);
        try
        {
            switch (request)
            {
                case 5: // TM_BEGIN_XACT
                    tx = conn.BeginTransaction(Isolation(msg[at + 2]));
                    descriptor = BitConverter.GetBytes(++txId);
                    w.EnvChange(8, descriptor, new byte[0], false);
                    break;
                case 7: // TM_COMMIT_XACT
                case 8: // TM_ROLLBACK_XACT
                    if (tx != null)
                    {
                        NpgsqlTransaction ending = tx;
                        tx = null;
                        if (request == 7) ending.Commit(); else ending.Rollback();
                    }
                    w.EnvChange((byte)(request == 7 ? 9 : 10), new byte[0], descriptor, false);
                    break;
                // Only begin, commit and rollback are handled; other transaction-manager requests,
                // such as saving a transaction or enlisting in a distributed one, get an error.
                default:
                    throw new NotSupportedException($"Transaction manager request {request} is not supported.");
            }
            w.Done(0xFD, 0, 0, 0);
        }
        catch (Exception ex)
        {
            w = ErrorReply(50000, ex, 0xFD);
        }
        Send(w);
    }

    static System.Data.IsolationLevel Isolation(byte level) => level switch
    {
        1 => System.Data.IsolationLevel.ReadUncommitted,
        3 => System.Data.IsolationLevel.RepeatableRead,
        4 or 5 => System.Data.IsolationLevel.Serializable,
        _ => System.Data.IsolationLevel.ReadCommitted,
    };

    /// <summary>Runs a command and reads every result set; affected is -1 when nothing was changed.</summary>
    static List<ResultSet> Execute(NpgsqlCommand cmd, out long affected)
    {
        var sets = new List<ResultSet>();
        using (NpgsqlDataReader r = cmd.ExecuteReader())
        {
            do
            {
                if (r.FieldCount == 0) continue;
                var set = new ResultSet();
                var schema = r.GetColumnSchema();
                while (r.Read())
                {
                    object[] row = new object[r.FieldCount];
                    r.GetValues(row);
                    set.Rows.Add(row);
                }
                set.Names = schema.Select(c => c.ColumnName).ToArray();
                set.Types = schema.Select((c, i) => TdsType.ForColumn(c, set.Rows, i)).ToArray();
                sets.Add(set);
            } while (r.NextResult());
            r.Close();
            affected = r.RecordsAffected;
        }
        return sets;
    }

    #endregion
}

/// <summary>Writes TDS tokens (little-endian unless named otherwise).</summary>
class TdsWriter : BinaryWriter
{
    public TdsWriter() : base(new MemoryStream()) { }

    public int Length => (int)BaseStream.Length;
    public byte[] ToArray() => ((MemoryStream)BaseStream).ToArray();
    public void WriteBE(ushort v) { Write((byte)(v >> 8)); Write((byte)v); }
    public void WriteBE(uint v) { WriteBE((ushort)(v >> 16)); WriteBE((ushort)v); }

    public void BVarChar(string s)
    {
        Write((byte)s.Length);
        Write(Encoding.Unicode.GetBytes(s));
    }

    public void UsVarChar(string s)
    {
        Write((ushort)s.Length);
        Write(Encoding.Unicode.GetBytes(s));
    }

    /// <summary>ENVCHANGE; text values carry a character count, binary ones a byte count.</summary>
    public void EnvChange(byte type, byte[] newValue, byte[] oldValue, bool text)
    {
        Write((byte)0xE3);
        Write((ushort)(3 + newValue.Length + oldValue.Length));
        Write(type);
        Write((byte)(text ? newValue.Length / 2 : newValue.Length));
        Write(newValue);
        Write((byte)(text ? oldValue.Length / 2 : oldValue.Length));
        Write(oldValue);
    }

    public void Error(int number, byte severity, string message)
    {
        var body = new TdsWriter();
        body.Write(number);
        // The state is always 1, the procedure name empty and the line number 1, whatever
        // statement failed.
        body.Write((byte)1);
        body.Write(severity);
        body.UsVarChar(message);
        body.BVarChar("SqlServerStandIn");
        body.BVarChar("");
        body.Write(1);
        Write((byte)0xAA);
        Write((ushort)body.Length);
        Write(body.ToArray());
    }

    public void Done(byte token, int status, ushort command, long rows)
    {
        Write(token);
        Write((ushort)status);
        Write(command);
        Write(rows < 0 ? 0L : rows);
    }

    public void ResultSet(ResultSet set, byte doneToken)
    {
        Write((byte)0x81);
        Write((ushort)set.Names.Length);
        for (int i = 0; i < set.Names.Length; i++)
        {
            Write(0);
            Write((ushort)0x0001); // nullable
            set.Types[i].WriteInfo(this);
            BVarChar(set.Names[i]);
        }
        foreach (object[] row in set.Rows)
        {
            Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++) set.Types[i].WriteValue(this, row[i]);
        }
        Done(doneToken, Session.DoneMore | Session.DoneCount, Session.CmdSelect, set.Rows.Count);
    }
}

/// <summary>A TDS TYPE_INFO with its value encoding, both ways.</summary>
class TdsType
{
    // Latin1_General, case-insensitive, code page 1252.
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

    public byte Type;
    public int Length;
    public byte Precision, Scale;
    public byte[] Coll = Collation;

    bool IsText => Type is 0xA7 or 0xAF or 0xE7 or 0xEF;
    bool IsBinary => Type is 0xA5 or 0xAD;
    Encoding TextEncoding => Type is 0xE7 or 0xEF ? Encoding.Unicode : Encoding.GetEncoding(1252);

    public static TdsType ForColumn(NpgsqlDbColumn c, List<object[]> rows, int i)
    {
        Type t = c.DataType;
        string n = c.DataTypeName;
        if (t == typeof(short)) return new TdsType { Type = 0x26, Length = 2 };
        if (t == typeof(int)) return new TdsType { Type = 0x26, Length = 4 };
        if (t == typeof(long)) return new TdsType { Type = 0x26, Length = 8 };
        if (t == typeof(bool)) return new TdsType { Type = 0x68, Length = 1 };
        if (t == typeof(float)) return new TdsType { Type = 0x6D, Length = 4 };
        if (t == typeof(double)) return new TdsType { Type = 0x6D, Length = 8 };
        if (t == typeof(Guid)) return new TdsType { Type = 0x24, Length = 16 };
        if (t == typeof(byte[])) return new TdsType { Type = 0xA5, Length = 0xFFFF };
        if (t == typeof(DateOnly) || n == "date") return new TdsType { Type = 0x28 };
        // PostgreSQL timestamps are sent as datetime, which holds time only to 1/300 of a second,
        // so finer fractions are rounded away.
        if (t == typeof(DateTime)) return new TdsType { Type = 0x6F, Length = 8 };
        if (t == typeof(TimeOnly) || n.StartsWith("time without")) return new TdsType { Type = 0x29, Scale = 7 };
        if (t == typeof(decimal))
        {
            if (n == "money") return new TdsType { Type = 0x6E, Length = 8 };
            int scale = c.NumericScale ?? 0;
            if (c.NumericPrecision == null || c.NumericPrecision == 0)
            {
                // Unconstrained numeric: as many decimals as the values carry.
                foreach (object[] row in rows)
                    if (row[i] is decimal d) scale = Math.Max(scale, (decimal.GetBits(d)[3] >> 16) & 0xFF);
            }
            return new TdsType { Type = 0x6C, Length = 17, Precision = (byte)(c.NumericPrecision > 0 ? c.NumericPrecision : 38), Scale = (byte)scale };
        }
        // Any other PostgreSQL type, including varchar and char columns, is sent as nvarchar(max).
        return new TdsType { Type = 0xE7, Length = 0xFFFF };
    }

    public NpgsqlDbType PgType => Type switch
    {
        0x26 => Length == 8 ? NpgsqlDbType.Bigint : Length == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint,
        0x68 => NpgsqlDbType.Boolean,
        0x6D => Length == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double,
        0x6E or 0x6A or 0x6C => NpgsqlDbType.Numeric,
        0x6F or 0x2A => NpgsqlDbType.Timestamp,
        0x2B => NpgsqlDbType.TimestampTz,
        0x28 => NpgsqlDbType.Date,
        0x29 => NpgsqlDbType.Time,
        0x24 => NpgsqlDbType.Uuid,
        0xA5 or 0xAD => NpgsqlDbType.Bytea,
        _ => NpgsqlDbType.Text,
    };

    public static TdsType ReadInfo(BinaryReader r)
    {
        var t = new TdsType { Type = r.ReadByte() };
        switch (t.Type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                t.Length = r.ReadByte();
                break;
            case 0x6A: case 0x6C:
                t.Length = r.ReadByte();
                t.Precision = r.ReadByte();
                t.Scale = r.ReadByte();
                break;
            case 0x28:
                break;
            case 0x29: case 0x2A: case 0x2B:
                t.Scale = r.ReadByte();
                break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                t.Length = r.ReadUInt16();
                t.Coll = r.ReadBytes(5);
                break;
            case 0xA5: case 0xAD:
                t.Length = r.ReadUInt16();
                break;
            default:
                // Other parameter types, such as xml or table-valued parameters, are refused here,
                // though SQL Server accepts them.
                throw new NotSupportedException($"TDS type 0x{t.Type:X2} is not supported.");
        }
        return t;
    }

    public object ReadValue(BinaryReader r)
    {
        if (IsText || IsBinary)
        {
            byte[] bytes;
            if (Length == 0xFFFF)
            {
                ulong total = r.ReadUInt64();
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32()) ms.Write(r.ReadBytes((int)chunk));
                bytes = ms.ToArray();
            }
            else
            {
                ushort length = r.ReadUInt16();
                if (length == 0xFFFF) return null;
                bytes = r.ReadBytes(length);
            }
            return IsText ? TextEncoding.GetString(bytes) : bytes;
        }
        int len = r.ReadByte();
        if (len == 0) return null;
        switch (Type)
        {
            case 0x26: return len == 1 ? r.ReadByte() : len == 2 ? r.ReadInt16() : len == 4 ? r.ReadInt32() : (object)r.ReadInt64();
            case 0x68: return r.ReadByte() != 0;
            case 0x6D: return len == 4 ? r.ReadSingle() : (object)r.ReadDouble();
            case 0x6E:
                if (len == 4) return r.ReadInt32() / 10000m;
                long high = r.ReadInt32();
                return ((high << 32) | r.ReadUInt32()) / 10000m;
            case 0x6F:
                if (len == 4) return Base1900.AddDays(r.ReadUInt16()).AddMinutes(r.ReadUInt16());
                int days = r.ReadInt32();
                return Base1900.AddDays(days).AddMilliseconds(Math.Round(r.ReadUInt32() / 0.3));
            case 0x24: return new Guid(r.ReadBytes(16));
            case 0x6A: case 0x6C:
                {
                    bool positive = r.ReadByte() == 1;
                    decimal v = (decimal)new BigInteger(r.ReadBytes(len - 1), isUnsigned: true) / Pow10(Scale);
                    return positive ? v : -v;
                }
            case 0x28: return DateFromDays(r.ReadBytes(3));
            case 0x29: return ReadTime(r, len);
            case 0x2A:
                {
                    TimeSpan time = ReadTime(r, len - 3);
                    return DateFromDays(r.ReadBytes(3)).Add(time);
                }
            default: // 0x2B
                {
                    TimeSpan time = ReadTime(r, len - 5);
                    DateTime utc = DateFromDays(r.ReadBytes(3)).Add(time);
                    return new DateTimeOffset(utc, TimeSpan.Zero);
                }
        }
    }

    TimeSpan ReadTime(BinaryReader r, int len)
    {
        byte[] b = new byte[8];
        r.Read(b, 0, len);
        return TimeSpan.FromTicks((long)BitConverter.ToUInt64(b, 0) * (long)Math.Pow(10, 7 - Scale));
    }

    static DateTime DateFromDays(byte[] b) => DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));

    static decimal Pow10(int n)
    {
        decimal p = 1;
        for (int i = 0; i < n; i++) p *= 10;
        return p;
    }

    public void WriteInfo(BinaryWriter w)
    {
        w.Write(Type);
        switch (Type)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                w.Write((byte)Length);
                break;
            case 0x6A: case 0x6C:
                w.Write((byte)Length);
                w.Write(Precision);
                w.Write(Scale);
                break;
            case 0x29: case 0x2A: case 0x2B:
                w.Write(Scale);
                break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                w.Write((ushort)Length);
                w.Write(Coll);
                break;
            case 0xA5: case 0xAD:
                w.Write((ushort)Length);
                break;
        }
    }

    public void WriteValue(BinaryWriter w, object v)
    {
        bool isNull = v == null || v is DBNull;
        if (IsText || IsBinary)
        {
            byte[] bytes = isNull ? null : IsBinary ? (byte[])v : TextEncoding.GetBytes(Text(v));
            if (Length == 0xFFFF)
            {
                if (bytes == null) { w.Write(ulong.MaxValue); return; }
                w.Write((ulong)bytes.Length);
                if (bytes.Length > 0) { w.Write((uint)bytes.Length); w.Write(bytes); }
                w.Write(0u);
            }
            else if (bytes == null) w.Write((ushort)0xFFFF);
            else
            {
                w.Write((ushort)bytes.Length);
                w.Write(bytes);
            }
            return;
        }
        if (isNull) { w.Write((byte)0); return; }
        switch (Type)
        {
            case 0x26:
                w.Write((byte)Length);
                if (Length == 1) w.Write(Convert.ToByte(v));
                else if (Length == 2) w.Write(Convert.ToInt16(v));
                else if (Length == 4) w.Write(Convert.ToInt32(v));
                else w.Write(Convert.ToInt64(v));
                break;
            case 0x68:
                w.Write((byte)1);
                w.Write((byte)(Convert.ToBoolean(v) ? 1 : 0));
                break;
            case 0x6D:
                w.Write((byte)Length);
                if (Length == 4) w.Write(Convert.ToSingle(v)); else w.Write(Convert.ToDouble(v));
                break;
            case 0x6E:
                {
                    long m = (long)Math.Round(Convert.ToDecimal(v) * 10000m);
                    w.Write((byte)Length);
                    if (Length == 4) w.Write((int)m);
                    else { w.Write((int)(m >> 32)); w.Write((uint)m); }
                    break;
                }
            case 0x6F:
                {
                    DateTime d = Convert.ToDateTime(v);
                    w.Write((byte)Length);
                    if (Length == 4)
                    {
                        w.Write((ushort)(d.Date - Base1900).Days);
                        w.Write((ushort)d.TimeOfDay.TotalMinutes);
                    }
                    else
                    {
                        w.Write((d.Date - Base1900).Days);
                        w.Write((uint)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3));
                    }
                    break;
                }
            case 0x24:
                w.Write((byte)16);
                w.Write((v is Guid g ? g : Guid.Parse(v.ToString())).ToByteArray());
                break;
            case 0x6A: case 0x6C:
                {
                    decimal d = Math.Round(Convert.ToDecimal(v), Scale);
                    int size = Precision <= 9 ? 4 : Precision <= 19 ? 8 : Precision <= 28 ? 12 : 16;
                    byte[] magnitude = new BigInteger(decimal.Truncate(Math.Abs(d) * Pow10(Scale))).ToByteArray(isUnsigned: true);
                    w.Write((byte)(size + 1));
                    w.Write((byte)(d < 0 ? 0 : 1));
                    byte[] padded = new byte[size];
                    Array.Copy(magnitude, padded, Math.Min(size, magnitude.Length));
                    w.Write(padded);
                    break;
                }
            case 0x28:
                w.Write((byte)3);
                WriteDays(w, v is DateOnly dateOnly ? dateOnly.ToDateTime(TimeOnly.MinValue) : Convert.ToDateTime(v));
                break;
            case 0x29:
                w.Write((byte)TimeLength);
                WriteTime(w, v is TimeSpan ts ? ts : v is TimeOnly to ? to.ToTimeSpan() : Convert.ToDateTime(v).TimeOfDay);
                break;
            case 0x2A:
                {
                    DateTime d = Convert.ToDateTime(v);
                    w.Write((byte)(TimeLength + 3));
                    WriteTime(w, d.TimeOfDay);
                    WriteDays(w, d);
                    break;
                }
            case 0x2B:
                {
                    DateTimeOffset o = v is DateTimeOffset dto ? dto : new DateTimeOffset(Convert.ToDateTime(v));
                    DateTime utc = o.UtcDateTime;
                    w.Write((byte)(TimeLength + 5));
                    WriteTime(w, utc.TimeOfDay);
                    WriteDays(w, utc);
                    w.Write((short)o.Offset.TotalMinutes);
                    break;
                }
        }
    }

    int TimeLength => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;

    void WriteTime(BinaryWriter w, TimeSpan t)
    {
        byte[] b = BitConverter.GetBytes((ulong)(t.Ticks / (long)Math.Pow(10, 7 - Scale)));
        w.Write(b, 0, TimeLength);
    }

    static void WriteDays(BinaryWriter w, DateTime d)
    {
        int days = (d.Date - DateTime.MinValue).Days;
        w.Write((byte)days);
        w.Write((byte)(days >> 8));
        w.Write((byte)(days >> 16));
    }

    static string Text(object v) => v switch
    {
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };
}
