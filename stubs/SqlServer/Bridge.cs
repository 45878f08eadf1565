// Stands in for SQL Server's execution of stored procedures and batches: each call is run on
// MariaDB (through MySqlConnector) as CALL proc(...), binding the client's parameters by name
// to the procedure's parameters (named p_<name>), and the result sets, OUTPUT values, row counts
// and errors are written back as TDS tokens. It also tells which tables a call reads and writes,
// from the procedure's body, for the query notifications of Broker.cs.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn
{
    internal sealed class Bridge : IDisposable
    {
        private const string ServerName = "SQLSTANDIN";
        private readonly MySqlConnection con;
        private readonly Action<string> log;
        private readonly Dictionary<string, List<ProcParameter>> procedures =
            new Dictionary<string, List<ProcParameter>>(StringComparer.OrdinalIgnoreCase);

        private sealed class ProcParameter
        {
            public string Mode;   // IN, OUT, INOUT
            public string Name;
            public string Key => Bridge.Key(Name);
        }

        public Bridge(string server, string user, string password, string database, Action<string> log)
        {
            this.log = log;
            var csb = new MySqlConnectionStringBuilder(server)
            {
                UserID = user,
                Password = password,
                Database = database,
                AllowUserVariables = true,
                UseAffectedRows = false,     // rows matched, as SQL Server counts them
                GuidFormat = MySqlGuidFormat.None,
                ConvertZeroDateTime = true,
                Pooling = false,
            };
            con = new MySqlConnection(csb.ConnectionString);
            con.Open();
        }

        public void Dispose() => con.Dispose();

        /// <summary>"@jobID", "jobID" and "p_jobID" all name the same parameter.</summary>
        private static string Key(string name)
        {
            name = name.TrimStart('@');
            if (name.StartsWith("p_", StringComparison.OrdinalIgnoreCase)) name = name.Substring(2);
            return name.ToLowerInvariant();
        }

        private static string ProcedureName(string name)
        {
            name = name.Replace("[", "").Replace("]", "");
            int dot = name.LastIndexOf('.');
            return dot >= 0 ? name.Substring(dot + 1) : name;
        }

        private List<ProcParameter> Parameters(string name)
        {
            List<ProcParameter> list;
            if (procedures.TryGetValue(name, out list)) return list;
            using (var cmd = new MySqlCommand(
                "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE'", con))
            {
                cmd.Parameters.AddWithValue("@name", name);
                if (Convert.ToInt64(cmd.ExecuteScalar()) == 0) return null;
            }
            list = new List<ProcParameter>();
            using (var cmd = new MySqlCommand(
                "SELECT PARAMETER_MODE, PARAMETER_NAME FROM information_schema.PARAMETERS " +
                "WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE' ORDER BY ORDINAL_POSITION", con))
            {
                cmd.Parameters.AddWithValue("@name", name);
                using (var r = cmd.ExecuteReader())
                    while (r.Read())
                        list.Add(new ProcParameter { Mode = r.GetString(0).ToUpperInvariant(), Name = r.GetString(1) });
            }
            procedures[name] = list;
            return list;
        }

        // ---------------------------------------------------------------- tables a call reads and writes

        /// <summary>The tables a call names (all taken as read), and those named in its INSERT,
        /// REPLACE, UPDATE, DELETE and TRUNCATE statements (taken as written: table -> "insert",
        /// "update", "delete" or "truncate"), with the procedures it calls and the triggers of the
        /// tables it writes. More than it reads or writes at times, never less.</summary>
        internal sealed class TableUse
        {
            public readonly HashSet<string> Read = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            public readonly Dictionary<string, string> Written = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

            public void Add(TableUse other)
            {
                Read.UnionWith(other.Read);
                foreach (var w in other.Written)
                    if (!Written.ContainsKey(w.Key)) Written[w.Key] = w.Value;
            }
        }

        private HashSet<string> tables;
        private readonly Dictionary<string, TableUse> procedureUses = new Dictionary<string, TableUse>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, TableUse> triggerUses = new Dictionary<string, TableUse>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The tables a stored procedure call reads and writes (none for a system procedure).</summary>
        public TableUse ProcedureTables(string rpcName)
        {
            string name = ProcedureName(rpcName);
            TableUse use;
            if (procedureUses.TryGetValue(name, out use)) return use;
            procedureUses[name] = use = new TableUse();   // a procedure that calls itself adds nothing more
            if (name.StartsWith("#")) return use;
            using (var cmd = new MySqlCommand(
                "SELECT ROUTINE_DEFINITION FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() AND ROUTINE_NAME = @name AND ROUTINE_TYPE = 'PROCEDURE'", con))
            {
                cmd.Parameters.AddWithValue("@name", name);
                use.Add(Tables(Convert.ToString(cmd.ExecuteScalar())));
            }
            return use;
        }

        /// <summary>The tables the statements of a text read and write.</summary>
        public TableUse Tables(string text)
        {
            if (tables == null)
            {
                tables = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                using (var cmd = new MySqlCommand("SELECT TABLE_NAME FROM information_schema.TABLES WHERE TABLE_SCHEMA = DATABASE()", con))
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read()) tables.Add(r.GetString(0));
            }
            var use = new TableUse();
            // Any word equal to a table name counts as read, even inside a comment, a string
            // literal or a column name; SQL Server takes a query's tables from the parsed
            // statement instead.
            foreach (Match m in Regex.Matches(text, @"\w+"))
                if (tables.Contains(m.Value)) use.Read.Add(m.Value);
            // A write runs from the keyword to the next semicolon, so every table named in it
            // counts as written: "INSERT INTO a SELECT * FROM b;" marks both a and b as "insert".
            foreach (Match m in Regex.Matches(text, @"\b(INSERT|REPLACE|UPDATE|DELETE|TRUNCATE)\b[^;]*", RegexOptions.IgnoreCase))
            {
                string kind = m.Groups[1].Value.ToLowerInvariant() == "replace" ? "insert" : m.Groups[1].Value.ToLowerInvariant();
                foreach (Match t in Regex.Matches(m.Value, @"\w+"))
                    if (tables.Contains(t.Value) && !use.Written.ContainsKey(t.Value))
                    {
                        use.Written[t.Value] = kind;
                        use.Add(TriggerTables(t.Value));
                    }
            }
            foreach (Match m in Regex.Matches(text, @"\bCALL\s+`?(\w+)", RegexOptions.IgnoreCase))
                use.Add(ProcedureTables(m.Groups[1].Value));
            return use;
        }

        private TableUse TriggerTables(string table)
        {
            TableUse use;
            if (triggerUses.TryGetValue(table, out use)) return use;
            triggerUses[table] = use = new TableUse();
            var statements = new List<string>();
            using (var cmd = new MySqlCommand(
                "SELECT ACTION_STATEMENT FROM information_schema.TRIGGERS WHERE EVENT_OBJECT_SCHEMA = DATABASE() AND EVENT_OBJECT_TABLE = @table", con))
            {
                cmd.Parameters.AddWithValue("@table", table);
                using (MySqlDataReader r = cmd.ExecuteReader())
                    while (r.Read()) statements.Add(r.GetString(0));
            }
            foreach (string s in statements) use.Add(Tables(s));
            return use;
        }

        /// <summary>START TRANSACTION, COMMIT or ROLLBACK on this session's connection.</summary>
        public void Transaction(string statement)
        {
            using (var cmd = new MySqlCommand(statement, con))
                cmd.ExecuteNonQuery();
        }

        /// <summary>Runs one stored procedure call and writes its reply (ending in DONEPROC).</summary>
        public void CallProcedure(string rpcName, List<RpcParameter> args, TdsWriter reply, bool more)
        {
            string name = ProcedureName(rpcName);
            long affected = -1;
            var outputs = new List<KeyValuePair<int, string>>();
            try
            {
                List<ProcParameter> formal = name.StartsWith("#") ? null : Parameters(name);
                if (formal == null)
                {
                    Fail(reply, 2812, $"Could not find stored procedure '{rpcName}'.", name, more);
                    return;
                }
                // Every argument must name a parameter of the procedure, and OUTPUT only where it has one.
                foreach (RpcParameter a in args)
                {
                    ProcParameter f = formal.Find(p => p.Key == Key(a.Name));
                    if (f == null)
                    {
                        Fail(reply, 8145, $"{a.Name} is not a parameter for procedure {name}.", name, more);
                        return;
                    }
                    if (a.Output && f.Mode == "IN")
                    {
                        Fail(reply, 8162, $"The formal parameter \"{a.Name}\" was not declared as an OUTPUT parameter, but the actual parameter passed in requested output.", name, more);
                        return;
                    }
                }

                var setText = new StringBuilder();
                var setValues = new List<object>();
                var callArgs = new List<string>();
                var callValues = new List<object>();
                for (int i = 0; i < formal.Count; i++)
                {
                    ProcParameter f = formal[i];
                    int index = args.FindIndex(a => Key(a.Name) == f.Key);
                    RpcParameter a0 = index >= 0 ? args[index] : null;
                    if (f.Mode == "IN")
                    {
                        // A parameter the caller leaves out takes NULL, its default here.
                        if (a0 == null) callArgs.Add("NULL");
                        else { callArgs.Add("?"); callValues.Add(ToMySql(a0.Value)); }
                        continue;
                    }
                    string variable = "@__out" + i;
                    if (f.Mode == "INOUT" && a0 != null) { setText.Append("SET " + variable + " = ?; "); setValues.Add(ToMySql(a0.Value)); }
                    else setText.Append("SET " + variable + " = NULL; ");
                    callArgs.Add(variable);
                    if (a0 != null && a0.Output) outputs.Add(new KeyValuePair<int, string>(index, variable));
                }

                using (var cmd = new MySqlCommand(setText + "CALL `" + name + "`(" + string.Join(", ", callArgs) + ")", con))
                {
                    foreach (object v in setValues) cmd.Parameters.Add(new MySqlParameter { Value = v });
                    foreach (object v in callValues) cmd.Parameters.Add(new MySqlParameter { Value = v });
                    using (MySqlDataReader r = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (r.FieldCount > 0) WriteResultSet(r, reply, TdsConst.DoneInProc);
                        } while (r.NextResult());
                        affected = r.RecordsAffected;
                    }
                }

                var values = new object[outputs.Count];
                if (outputs.Count > 0)
                {
                    var vars = outputs.ConvertAll(o => o.Value);
                    using (var cmd = new MySqlCommand("SELECT " + string.Join(", ", vars), con))
                    using (MySqlDataReader r = cmd.ExecuteReader())
                    {
                        r.Read();
                        for (int i = 0; i < outputs.Count; i++) values[i] = r.GetValue(i);
                    }
                }

                // The rows the procedure's last statement changed, as SQL Server reports them.
                if (affected >= 0)
                    reply.Done(TdsConst.DoneInProc, (ushort)(TdsConst.DoneMore | TdsConst.DoneCount), TdsConst.CmdUpdate, affected);
                // The return status is always 0 after a successful call, because the MariaDB
                // procedure has no RETURN value to pass on; SQL Server sends the value the
                // procedure returns.
                reply.Byte(TdsConst.ReturnStatus);
                reply.Int(0);
                for (int i = 0; i < outputs.Count; i++)
                {
                    RpcParameter a = args[outputs[i].Key];
                    reply.ReturnValue(outputs[i].Key, a.Name, a.Type, FromMySql(values[i], a.Type));
                }
                reply.Done(TdsConst.DoneProc, more ? TdsConst.DoneMore : TdsConst.DoneFinal, TdsConst.CmdExecute, 0);
                log($"  -> {name}: {affected} row(s) affected, {outputs.Count} output(s)");
            }
            catch (MySqlException e)
            {
                // MariaDB errors other than SIGNAL SQLSTATE '45000' are numbered 100000 plus
                // MariaDB's own error number, not the number SQL Server gives for the same fault.
                log($"  -> {name}: error {e.Number} {e.Message}");
                // SIGNAL SQLSTATE '45000' in a procedure is the RAISERROR of this server.
                Fail(reply, e.SqlState == "45000" ? 50000 : 100000 + e.Number, e.Message, name, more);
            }
        }

        private void Fail(TdsWriter reply, int number, string message, string proc, bool more)
        {
            reply.Error(number, 1, 16, message, ServerName, proc, 1);
            reply.Byte(TdsConst.ReturnStatus);
            reply.Int(-6);
            reply.Done(TdsConst.DoneProc, (ushort)(TdsConst.DoneError | (more ? TdsConst.DoneMore : 0)), TdsConst.CmdExecute, 0);
        }

        /// <summary>Runs a SQL batch as it is and writes each result set and the final DONE.</summary>
        public void RunBatch(string text, TdsWriter reply)
        {
            // The text reaches MariaDB unchanged, so it must be MariaDB's SQL; T-SQL that MariaDB
            // does not accept fails here with a 100000-range error instead of running as it would
            // on SQL Server.
            try
            {
                long affected;
                using (var cmd = new MySqlCommand(text, con))
                using (MySqlDataReader r = cmd.ExecuteReader())
                {
                    do
                    {
                        if (r.FieldCount > 0) WriteResultSet(r, reply, TdsConst.Done);
                    } while (r.NextResult());
                    affected = r.RecordsAffected;
                }
                if (affected >= 0) reply.Done(TdsConst.Done, TdsConst.DoneCount, TdsConst.CmdUpdate, affected);
                else reply.Done(TdsConst.Done, TdsConst.DoneFinal, 0, 0);
            }
            catch (MySqlException e)
            {
                log($"  -> batch: error {e.Number} {e.Message}");
                reply.Error(e.SqlState == "45000" ? 50000 : 100000 + e.Number, 1, 16, e.Message, ServerName, "", 1);
                reply.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
            }
        }

        // ---------------------------------------------------------------- result sets

        private static TdsType ColumnType(MySqlDataReader r, DataTable schema, int i)
        {
            Type t = r.GetFieldType(i);
            int size = Convert.ToInt32(schema.Rows[i]["ColumnSize"]);
            string typeName = r.GetDataTypeName(i).ToUpperInvariant();
            if (t == typeof(bool)) return TdsType.Of(TdsConst.BitN, 1);
            // Tinyint, smallint, mediumint and int columns all go as a 4-byte INTN; SQL Server
            // sends tinyint and smallint columns with their own widths of 1 and 2 bytes.
            if (t == typeof(sbyte) || t == typeof(byte) || t == typeof(short) || t == typeof(ushort) || t == typeof(int))
                return TdsType.Of(TdsConst.IntN, 4);
            if (t == typeof(uint) || t == typeof(long) || t == typeof(ulong)) return TdsType.Of(TdsConst.IntN, 8);
            if (t == typeof(float)) return TdsType.Of(TdsConst.FltN, 4);
            // Decimal columns go as an 8-byte float like double; SQL Server sends them as DECIMALN
            // with their precision and scale, so decimals with more digits than a double holds
            // come out rounded here.
            if (t == typeof(double) || t == typeof(decimal)) return TdsType.Of(TdsConst.FltN, 8);
            if (t == typeof(DateTime)) return TdsType.Of(TdsConst.DateTimeN, 8);
            if (t == typeof(Guid)) return TdsType.Of(TdsConst.Guid, 16);
            if (t == typeof(byte[]))
            {
                // BINARY(8) columns hold the row versions: SQL Server's timestamp.
                if (typeName == "BINARY" && size == 8) return TdsType.Timestamp();
                return TdsType.Of(TdsConst.BigVarBinary, size > 0 && size <= 8000 ? size : TdsConst.MaxLen);
            }
            // All remaining columns, varchar and char included, go as NVARCHAR, whose TDS length
            // counts bytes, two per character: VARCHAR(100) gives 200 and VARCHAR(5000) gives MAX.
            // SQL Server keeps a varchar column as VARCHAR.
            return TdsType.NVarChar(size > 0 && size <= 4000 ? size * 2 : TdsConst.MaxLen);
        }

        private static void WriteResultSet(MySqlDataReader r, TdsWriter reply, byte doneToken)
        {
            DataTable schema = r.GetSchemaTable();
            var types = new TdsType[r.FieldCount];
            reply.Byte(TdsConst.ColMetadata);
            reply.UShort(r.FieldCount);
            for (int i = 0; i < r.FieldCount; i++)
            {
                types[i] = ColumnType(r, schema, i);
                reply.UInt(types[i].UserType);
                // Every column is flagged nullable, whatever its definition; SQL Server sets this
                // flag from each column's own nullability.
                reply.UShort(0x0001);   // nullable
                reply.TypeInfo(types[i]);
                reply.BVarChar(r.GetName(i));
            }
            long rows = 0;
            while (r.Read())
            {
                reply.Byte(TdsConst.Row);
                for (int i = 0; i < types.Length; i++)
                {
                    object v = r.IsDBNull(i) ? DBNull.Value : r.GetValue(i);
                    // TIME values (TimeSpan) and any other non-string value in an NVARCHAR column
                    // are sent as invariant-culture text, not as SQL Server's own time type.
                    if (v is TimeSpan || (types[i].Type == TdsConst.NVarChar && !(v is string) && !(v is DBNull)))
                        v = Convert.ToString(v, CultureInfo.InvariantCulture);
                    reply.Value(types[i], v);
                }
                rows++;
            }
            reply.Done(doneToken, (ushort)(TdsConst.DoneMore | TdsConst.DoneCount), TdsConst.CmdSelect, rows);
        }

        // ---------------------------------------------------------------- values

        private static object ToMySql(object v) => v ?? DBNull.Value;

        /// <summary>Converts a MariaDB user variable's value to the type the caller declared.</summary>
        private static object FromMySql(object v, TdsType t)
        {
            if (v == null || v is DBNull) return DBNull.Value;
            string s = v is byte[] b0 && !IsBinary(t) ? Encoding.UTF8.GetString(b0) : v as string;
            switch (t.Type)
            {
                case TdsConst.IntN: case TdsConst.Int1: case TdsConst.Int2: case TdsConst.Int4: case TdsConst.Int8:
                    return s != null ? long.Parse(s, CultureInfo.InvariantCulture) : Convert.ToInt64(v);
                case TdsConst.BitN: case TdsConst.Bit:
                    return s != null ? s != "0" && !s.Equals("false", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(v) != 0;
                case TdsConst.FltN: case TdsConst.Flt4: case TdsConst.Flt8:
                    return s != null ? double.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDouble(v);
                case TdsConst.DecimalN: case TdsConst.NumericN: case TdsConst.MoneyN:
                    return s != null ? decimal.Parse(s, CultureInfo.InvariantCulture) : Convert.ToDecimal(v);
                case TdsConst.DateTimeN: case TdsConst.DateTime: case TdsConst.DateTime4:
                    return v is DateTime ? v : DateTime.Parse(s, CultureInfo.InvariantCulture);
                case TdsConst.Guid:
                    return v is Guid ? v : new Guid(s);
                case TdsConst.BigBinary: case TdsConst.BigVarBinary:
                    if (v is byte[]) return v;
                    if (s != null) return Encoding.UTF8.GetBytes(s);
                    byte[] be = BitConverter.GetBytes(Convert.ToInt64(v));
                    Array.Reverse(be);
                    return be;
                default:
                    if (s != null) return s;
                    if (v is DateTime d) return d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    return Convert.ToString(v, CultureInfo.InvariantCulture);
            }
        }

        private static bool IsBinary(TdsType t) => t.Type == TdsConst.BigBinary || t.Type == TdsConst.BigVarBinary;
    }
}
