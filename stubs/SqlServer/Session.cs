// One client connection: login, then each SQL batch or RPC is run on this session's own MariaDB connection and its
// results are answered as TDS tokens.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
    class Param { public string Name; public byte Status; public int Index; public TypeInfo Type; public object Value; public bool IsOutput => (Status & 1) != 0; }

    class Session
    {
        const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
        const ushort More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20;
        static readonly bool Trace = Environment.GetEnvironmentVariable("TDS_TRACE") == "1";
        static readonly ConcurrentDictionary<string, List<(string Name, string Mode)>> ProcParams =
            new ConcurrentDictionary<string, List<(string, string)>>(StringComparer.OrdinalIgnoreCase);
        static readonly Regex BareName = new Regex(@"^\s*(?!(commit|rollback|begin)\s*$)[\w\[\]]+(\s*\.\s*[\w\[\]]+)*\s*;?\s*$", RegexOptions.IgnoreCase);

        readonly TcpClient client; readonly string mariaDb;
        TdsStream io; MySqlConnection db;
        readonly MemoryStream tok = new MemoryStream(); readonly BinaryWriter w;

        public Session(TcpClient client, string mariaDb) { this.client = client; this.mariaDb = mariaDb; w = new BinaryWriter(tok); }

        public void Run()
        {
            try
            {
                client.NoDelay = true;
                io = new TdsStream(client.GetStream());
                for (byte[] msg; (msg = io.ReadMessage(out byte type, out _)) != null;)
                {
                    if (type == 18) Prelogin();
                    else if (type == 16) { if (!Login(msg)) break; }
                    // the reset-connection status bit of a pooled connection's first request is ignored
                    else if (type == 1) Request(false, () => Batch(msg));
                    else if (type == 3) Request(true, () => Rpc(msg));
                    else if (type == 6) { if (Trace) Console.WriteLine("attention"); io.Begin(); DoneToken(Done, Attn, 0); io.End(); }
                    else Request(false, () => throw new NotSupportedException($"TDS message type {type} is not supported by the stand-in"));
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally { db?.Dispose(); client.Close(); }
        }

        // ---- login ----

        void Prelogin()
        {
            io.Begin();
            var p = new byte[] { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF,
                15, 0, 0x07, 0xD0, 0, 0, /* ENCRYPT_NOT_SUP */ 2, /* instance ok */ 0, /* no MARS */ 0 };
            io.Write(p, 0, p.Length);
            io.End();
        }

        bool Login(byte[] msg)
        {
            // Only the packet size and the catalog name are read from the login record; user name
            // and password are not checked, whereas SQL Server refuses credentials it does not
            // accept.
            int packetSize = BitConverter.ToInt32(msg, 8);
            packetSize = packetSize == 0 ? 4096 : Math.Max(512, Math.Min(32767, packetSize));
            string database = Encoding.Unicode.GetString(msg, BitConverter.ToUInt16(msg, 68), BitConverter.ToUInt16(msg, 70) * 2);
            io.Begin();
            try { OpenMariaDb(); }
            catch (Exception e)
            {
                ErrorToken(18456, 14, "MariaDB: " + e.Message, "");
                DoneToken(Done, Error, 0); io.End();
                return false;
            }
            // The requested catalog is only echoed back in the database ENVCHANGE; queries still
            // run in the MariaDB database of the connection string, where SQL Server would switch
            // to that catalog or refuse the login.
            if (database == "") database = db.Database;
            if (Trace) Console.WriteLine($"login: TDS 0x{BitConverter.ToUInt32(msg, 4):X8}, packet size {packetSize}, catalog {database}, MariaDB database {db.Database}");
            Sized(0xE3, x => { x.Write((byte)1); Enc.BVarChar(x, database); Enc.BVarChar(x, "master"); });
            Sized(0xE3, x => { x.Write((byte)7); x.Write((byte)5); x.Write(TypeInfo.DefaultCollation); x.Write((byte)0); });
            Sized(0xAD, x => { x.Write((byte)1); x.Write(new byte[] { 0x74, 0, 0, 4 }); Enc.BVarChar(x, "Microsoft SQL Server"); x.Write(new byte[] { 15, 0, 7, 0xD0 }); });
            Sized(0xE3, x => { x.Write((byte)4); Enc.BVarChar(x, packetSize.ToString()); Enc.BVarChar(x, "4096"); });
            DoneToken(Done, 0, 0);
            io.End();
            io.PacketSize = packetSize;
            return true;
        }

        void OpenMariaDb()
        {
            if (db?.State == ConnectionState.Open) return;
            db?.Dispose();
            db = new MySqlConnection(mariaDb);
            db.Open();
        }

        // ---- requests ----

        /// <summary>Answers one request; any failure becomes an ERROR token and a DONE with the error bit.</summary>
        void Request(bool rpc, Action run)
        {
            io.Begin();
            try { OpenMariaDb(); run(); }
            catch (Exception e)
            {
                if (Trace || !(e is MySqlException)) Console.Error.WriteLine("stand-in: " + e.Message);
                // MariaDB's own error numbers go to the client, so SqlException.Number reads 1062
                // for a duplicate key where SQL Server gives 2627; failures from outside MariaDB
                // all get 50000.
                int number = e is MySqlException me ? me.Number : 50000;
                ErrorToken(number, 16, e.Message, current ?? "");
                DoneToken(rpc ? DoneProc : Done, Error, 0);
            }
            io.End();
        }

        string current; // procedure being run, for ERROR tokens

        void Batch(byte[] msg)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            // The batch text goes to MariaDB unchanged, so it must be written in MariaDB's SQL;
            // T-SQL is not translated.
            string text = r.UStr((msg.Length - r.Pos) / 2);
            if (Trace) Console.WriteLine("batch: " + text);
            current = null;
            if (BareName.IsMatch(text)) CallProc(text.Trim().TrimEnd(';'), new List<Param>(), false); // SQL Server runs a lone name as EXEC
            else Finish(false, Execute(Command(text, null), false), null, null);
        }

        void Rpc(byte[] msg)
        {
            var r = new TdsReader(msg);
            r.SkipAllHeaders();
            while (!r.End)
            {
                ushort nameLen = r.U16();
                string name = nameLen == 0xFFFF ? "#" + r.U16() : r.UStr(nameLen);
                r.U16(); // option flags
                var ps = new List<Param>();
                while (!r.End && r.Peek != 0x80 && r.Peek != 0xFF && r.Peek != 0xFE)
                {
                    var p = new Param { Name = r.BVarChar(), Status = r.U8(), Index = ps.Count };
                    p.Type = r.TypeInfo();
                    p.Value = r.Value(p.Type);
                    ps.Add(p);
                }
                if (!r.End) r.U8(); // batch separator between several RPCs
                if (Trace) Console.WriteLine($"rpc: {name}({string.Join(", ", ps.Select(p => $"{p.Name}{(p.IsOutput ? " out" : "")}={Show(p.Value)}"))})");
                // Of the numbered special procedures only sp_executesql is served; others, such as
                // sp_prepare and sp_execute, end in NotSupportedException here.
                if (name == "#10" || name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    string stmt = Enc.ToStr(ps[0].Value);
                    // The declaration list is skipped, so values keep the types the client sent
                    // rather than those it declares.
                    var rest = ps.Skip(2).ToList();
                    current = null;
                    if (BareName.IsMatch(stmt)) CallProc(stmt.Trim().TrimEnd(';'), rest, true);
                    else Finish(true, Execute(Command(stmt, rest), true), rest, null);
                }
                else if (name.StartsWith("#")) throw new NotSupportedException($"special procedure {name} is not supported by the stand-in");
                else CallProc(name, ps, true);
            }
        }

        static string Show(object v) => v == null ? "NULL" : v is byte[] b ? $"<{b.Length} bytes>" : v is string s ? (s.Length > 60 ? "'" + s.Substring(0, 60) + "...'" : "'" + s + "'") : Enc.ToStr(v);
        // SQL Server compares names without their trailing spaces, so "@GroupId " is @GroupId.
        static string Bare(string name) => name.TrimStart('@').TrimEnd();

        MySqlCommand Command(string text, List<Param> ps)
        {
            var cmd = new MySqlCommand(text, db);
            foreach (var p in ps ?? new List<Param>()) cmd.Parameters.AddWithValue("@" + Bare(p.Name), p.Value ?? DBNull.Value);
            return cmd;
        }

        /// <summary>CALL name(...) with the procedure's declared parameters, bound by name; OUT/INOUT through session variables.</summary>
        void CallProc(string rawName, List<Param> ps, bool rpc)
        {
            // Schema and database prefixes are dropped, so dbo.Name and any other schema's Name
            // call the same MariaDB procedure.
            string name = rawName.Split('.').Last().Replace("[", "").Replace("]", "").Trim();
            current = name;
            for (int attempt = 0; ; attempt++)
            {
                var decl = Declared(name);
                var cmd = new MySqlCommand { Connection = db };
                var sql = new StringBuilder(); var args = new List<string>(); var outVars = new Dictionary<Param, string>();
                // Only the procedure's declared parameters are bound: a sent name it lacks is
                // dropped silently, and a declared one not sent becomes NULL, where SQL Server
                // reports both unless a default is declared.
                for (int i = 0; i < decl.Count; i++)
                {
                    // A name sent twice takes its last value: a child row saved by BaseParentChildEntity gets its
                    // parent's key, which is added after the row's own properties.
                    var req = ps.LastOrDefault(p => Bare(p.Name).Equals(decl[i].Name, StringComparison.OrdinalIgnoreCase));
                    string val = "NULL";
                    if (req?.Value != null) { val = "@__p" + i; cmd.Parameters.AddWithValue(val, req.Value); }
                    if (decl[i].Mode == "IN") { args.Add(val); continue; }
                    string v = "@__o" + i;
                    sql.Append($"SET {v} = {val}; ");
                    args.Add(v);
                    if (req != null && req.IsOutput) outVars[req] = v;
                }
                cmd.CommandText = sql + $"CALL `{name.Replace("`", "``")}`({string.Join(", ", args)})";
                long affected;
                try { affected = Execute(cmd, rpc); }
                catch (MySqlException e) when (e.Number == 1318 && attempt == 0) { ProcParams.TryRemove(db.Database + "." + name, out _); continue; } // stale cache: wrong number of args
                Dictionary<Param, object> outs = null;
                if (outVars.Count > 0)
                    using (var rd = new MySqlCommand("SELECT " + string.Join(", ", outVars.Values), db).ExecuteReader())
                    {
                        rd.Read();
                        outs = outVars.Keys.Select((p, i) => (p, v: rd.IsDBNull(i) ? null : rd.GetValue(i))).ToDictionary(t => t.p, t => t.v);
                    }
                Finish(rpc, affected, ps, outs);
                return;
            }
        }

        List<(string Name, string Mode)> Declared(string name)
        {
            string key = db.Database + "." + name;
            if (ProcParams.TryGetValue(key, out var list)) return list;
            list = new List<(string, string)>();
            var cmd = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = DATABASE() "
                + "AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", db);
            cmd.Parameters.AddWithValue("@n", name);
            using (var rd = cmd.ExecuteReader())
                while (rd.Read()) list.Add((rd.GetString(0), rd.GetString(1).ToUpperInvariant()));
            if (list.Count > 0) ProcParams[key] = list;
            return list;
        }

        /// <summary>Streams every result set as COLMETADATA + ROWs + DONE(IN PROC); returns MariaDB's affected-rows count.</summary>
        long Execute(MySqlCommand cmd, bool rpc)
        {
            using (var rd = cmd.ExecuteReader())
            {
                do
                {
                    if (rd.FieldCount == 0) continue;
                    var cols = Columns(rd);
                    tok.SetLength(0); w.Write((byte)0x81); w.Write((ushort)cols.Length);
                    for (int i = 0; i < cols.Length; i++) { w.Write(0u); w.Write((ushort)1); Enc.Type(w, cols[i]); Enc.BVarChar(w, rd.GetName(i)); }
                    io.Write(tok);
                    long n = 0;
                    for (; rd.Read(); n++)
                    {
                        tok.SetLength(0); w.Write((byte)0xD1);
                        for (int i = 0; i < cols.Length; i++) Enc.Value(w, cols[i], rd.IsDBNull(i) ? null : rd.GetValue(i));
                        io.Write(tok);
                    }
                    DoneToken(rpc ? DoneInProc : Done, More | Count, n, 0xC1);
                } while (rd.NextResult());
                return rd.RecordsAffected;
            }
        }

        static TypeInfo[] Columns(MySqlDataReader rd)
        {
            DataTable schema = null;
            var cols = new TypeInfo[rd.FieldCount];
            for (int i = 0; i < cols.Length; i++)
            {
                var ft = rd.GetFieldType(i);
                string dtn = rd.GetDataTypeName(i).ToUpperInvariant();
                if (ft == typeof(bool) || dtn.StartsWith("BIT")) cols[i] = new TypeInfo { Type = T.BitN, Len = 1 };
                else if (ft == typeof(sbyte) || ft == typeof(byte) || ft == typeof(short) || ft == typeof(ushort) || ft == typeof(int))
                    cols[i] = new TypeInfo { Type = T.IntN, Len = 4 };
                else if (ft == typeof(uint) || ft == typeof(long) || ft == typeof(ulong)) cols[i] = new TypeInfo { Type = T.IntN, Len = 8 };
                else if (ft == typeof(decimal))
                {
                    schema = schema ?? rd.GetSchemaTable();
                    var row = schema.Rows[i];
                    int prec = row["NumericPrecision"] is DBNull ? 38 : Convert.ToInt32(row["NumericPrecision"]);
                    int scale = row["NumericScale"] is DBNull ? 0 : Convert.ToInt32(row["NumericScale"]);
                    prec = Math.Max(1, Math.Min(38, prec));
                    cols[i] = new TypeInfo { Type = T.DecimalN, Prec = (byte)prec, Scale = (byte)Math.Min(scale, prec) };
                }
                else if (ft == typeof(double) || ft == typeof(float)) cols[i] = new TypeInfo { Type = T.FltN, Len = 8 };
                else if (ft == typeof(DateTime) || ft == typeof(DateTimeOffset)) cols[i] = new TypeInfo { Type = T.DateTimN, Len = 8 };
                else if (ft == typeof(TimeSpan)) cols[i] = new TypeInfo { Type = T.TimeN, Scale = 7 };
                else if (ft == typeof(Guid)) cols[i] = new TypeInfo { Type = T.Guid, Len = 16 };
                else if (ft == typeof(byte[])) cols[i] = new TypeInfo { Type = T.BigVarBin, Len = 0xFFFF };
                else cols[i] = TypeInfo.NVarCharMax();
            }
            return cols;
        }

        /// <summary>Ends a request: DONE for a batch; RETURNSTATUS, RETURNVALUEs and DONEPROC for an RPC.</summary>
        void Finish(bool rpc, long affected, List<Param> ps, Dictionary<Param, object> outs)
        {
            ushort status = affected >= 0 ? Count : (ushort)0;
            if (!rpc) { DoneToken(Done, status, Math.Max(0, affected)); return; }
            // The return status is always 0, since MariaDB procedures have no RETURN value to pass
            // on.
            tok.SetLength(0); w.Write((byte)0x79); w.Write(0); io.Write(tok);
            foreach (var p in ps.Where(p => p.IsOutput))
            {
                object v = outs != null && outs.TryGetValue(p, out var o) ? o : p.Value;
                var t = Enc.Answerable(p.Type);
                tok.SetLength(0); w.Write((byte)0xAC); w.Write((ushort)p.Index); Enc.BVarChar(w, p.Name); w.Write((byte)1);
                w.Write(0u); w.Write((ushort)1); Enc.Type(w, t); Enc.Value(w, t, v);
                io.Write(tok);
            }
            DoneToken(DoneProc, status, Math.Max(0, affected));
        }

        // ---- tokens ----

        void DoneToken(byte token, ushort status, long count, ushort curCmd = 0)
        {
            tok.SetLength(0); w.Write(token); w.Write(status); w.Write(curCmd); w.Write(count); io.Write(tok);
        }

        void ErrorToken(int number, byte severity, string message, string proc) => Sized(0xAA, x =>
        {
            x.Write(number); x.Write((byte)1); x.Write(severity); Enc.UsVarChar(x, message);
            Enc.BVarChar(x, "stand-in"); Enc.BVarChar(x, proc); x.Write(1); // server name, procedure, line number
        });

        /// <summary>A token whose USHORT length follows its type byte.</summary>
        void Sized(byte token, Action<BinaryWriter> body)
        {
            tok.SetLength(0); w.Write(token); w.Write((ushort)0); body(w); w.Flush();
            int len = (int)tok.Length - 3; var b = tok.GetBuffer(); b[1] = (byte)len; b[2] = (byte)(len >> 8);
            io.Write(tok);
        }
    }
}
