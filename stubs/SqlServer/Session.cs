// Stands in for one client connection to Microsoft SQL Server: pre-login, LOGIN7 (checked by
// logging in to MariaDB with the same user and password), RPC calls of stored procedures and
// SQL batches, each handed on to MariaDB by Bridge.cs, transactions, and the reply as TDS packets.
// Service Broker statements (sent as batches or through sp_executesql) go to Broker.cs, and so do a
// request's query-notification header and the tables each call writes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using MySqlConnector;

namespace SqlServerStandIn
{
    internal sealed class Session : IDisposable
    {
        private const string ServerName = "SQLSTANDIN";
        private readonly TcpClient client;
        private readonly Stream stream;
        private readonly Options options;
        private readonly int spid;
        private int packetSize = 4096;
        private byte packetId;
        private uint tdsVersion = 0x74000004;
        private Bridge bridge;
        private string database;
        private byte[] transaction;

        public Session(TcpClient client, Options options, int spid)
        {
            this.client = client;
            this.options = options;
            this.spid = spid;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(out type);
                    if (message == null) return;
                    var reply = new TdsWriter();
                    switch (type)
                    {
                        case TdsConst.PreLogin: PreLogin(reply); break;
                        case TdsConst.Login7:
                            if (!Login(new TdsReader(message), reply)) { Send(reply); return; }
                            break;
                        case TdsConst.Rpc: Rpc(new TdsReader(message), reply); break;
                        case TdsConst.SqlBatch: Batch(new TdsReader(message), reply); break;
                        case TdsConst.TransactionManager: TransactionManager(new TdsReader(message), reply); break;
                        case TdsConst.Attention: reply.Done(TdsConst.Done, TdsConst.DoneAttn, 0, 0); break;
                        default:
                            // A real server also accepts other message types, such as bulk load
                            // (0x07) and SSPI (0x11) for Windows authentication; here every type
                            // not handled above gets error 40000, and the connection stays open
                            // for the next request.
                            reply.Error(40000, 1, 16, $"Requests of TDS packet type 0x{type:X2} are not supported by this server.", ServerName, "", 1);
                            reply.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                            break;
                    }
                    Send(reply);
                }
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            catch (Exception e) { Log("session " + spid + " ended: " + e); }
        }

        public void Dispose()
        {
            bridge?.Dispose();
            client.Close();
        }

        private void Log(string text)
        {
            if (options.Verbose) Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
        }

        // ---------------------------------------------------------------- packets

        /// <summary>Reads packets up to the one marked end-of-message; null when the client closed.</summary>
        private byte[] ReadMessage(out byte type)
        {
            type = 0;
            var body = new MemoryStream();
            var header = new byte[8];
            while (true)
            {
                if (!ReadFully(header, 8)) return null;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                var part = new byte[length - 8];
                if (!ReadFully(part, part.Length)) return null;
                body.Write(part, 0, part.Length);
                if ((header[1] & 0x01) != 0) return body.ToArray();
            }
        }

        private bool ReadFully(byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>Sends the reply in packets of the agreed size.</summary>
        private void Send(TdsWriter reply)
        {
            byte[] data = reply.ToArray();
            int max = packetSize - 8;
            int offset = 0;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = TdsConst.Reply;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = ++packetId;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
            stream.Flush();
        }

        // ---------------------------------------------------------------- login

        private void PreLogin(TdsWriter reply)
        {
            // VERSION 11.0.3128, ENCRYPTION = ENCRYPT_NOT_SUP, INSTOPT, THREADID, MARS off
            var options = new List<KeyValuePair<byte, byte[]>>
            {
                new KeyValuePair<byte, byte[]>(0x00, new byte[] { 11, 0, 0x0C, 0x38, 0, 0 }),
                new KeyValuePair<byte, byte[]>(0x01, new byte[] { 0x02 }),
                new KeyValuePair<byte, byte[]>(0x02, new byte[] { 0x00 }),
                new KeyValuePair<byte, byte[]>(0x03, BitConverter.GetBytes(spid)),
                new KeyValuePair<byte, byte[]>(0x04, new byte[] { 0x00 }),
            };
            int offset = options.Count * 5 + 1;
            foreach (var o in options)
            {
                reply.Byte(o.Key);
                reply.Byte((byte)(offset >> 8)); reply.Byte((byte)offset);
                reply.Byte((byte)(o.Value.Length >> 8)); reply.Byte((byte)o.Value.Length);
                offset += o.Value.Length;
            }
            reply.Byte(0xFF);
            foreach (var o in options) reply.Bytes(o.Value);
        }

        private static string LoginString(byte[] m, int at, bool password = false)
        {
            int offset = BitConverter.ToUInt16(m, at);
            int chars = BitConverter.ToUInt16(m, at + 2);
            var b = new byte[chars * 2];
            Buffer.BlockCopy(m, offset, b, 0, b.Length);
            if (password)
                for (int i = 0; i < b.Length; i++)
                {
                    int x = b[i] ^ 0xA5;
                    b[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
                }
            return TdsConst.Unicode.GetString(b);
        }

        /// <summary>Accepts the login when MariaDB accepts the same user and password.</summary>
        private bool Login(TdsReader r, TdsWriter reply)
        {
            byte[] m = r.Bytes(r.Length);
            tdsVersion = BitConverter.ToUInt32(m, 4);
            if (tdsVersion < 0x72000000) tdsVersion = 0x74000004;
            int requested = BitConverter.ToInt32(m, 8);
            string user = LoginString(m, 40);
            string password = LoginString(m, 44, true);
            string database = LoginString(m, 68);
            if (string.IsNullOrEmpty(database)) database = options.DefaultDatabase;

            try
            {
                bridge = new Bridge(options.MariaDb, user, password, database, Log);
            }
            catch (MySqlException e)
            {
                Log($"login of '{user}' to '{database}' refused: {e.Message}");
                // A real server's error 18456 message ends at the user name and keeps the cause to
                // itself; this one appends MariaDB's reason for refusing the login.
                reply.Error(18456, 1, 14, $"Login failed for user '{user}'. ({e.Message})", ServerName, "", 1);
                reply.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                return false;
            }

            this.database = database;
            packetSize = requested >= 512 && requested <= 32767 ? requested : 4096;
            reply.EnvChange(1, database, "master");
            reply.EnvChangeBytes(7, TdsConst.Collation);
            reply.EnvChange(2, "us_english", "");
            reply.EnvChange(4, packetSize.ToString(), "4096");
            // LOGINACK
            var ack = new TdsWriter();
            ack.Byte(1);
            ack.Byte((byte)(tdsVersion >> 24)); ack.Byte((byte)(tdsVersion >> 16)); ack.Byte((byte)(tdsVersion >> 8)); ack.Byte((byte)tdsVersion);
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 11, 0, 0x0C, 0x38 });
            reply.Byte(TdsConst.LoginAck); reply.UShort((int)ack.Length); reply.Bytes(ack.ToArray());
            reply.Done(TdsConst.Done, TdsConst.DoneFinal, 0, 0);
            Log($"session {spid}: '{user}' logged in to '{database}'");
            return true;
        }

        // ---------------------------------------------------------------- requests

        /// <summary>Reads a request's ALL_HEADERS; returns its query-notification header (type 1:
        /// notify id, then the SSB deployment options, each a USHORT byte count and UCS-2) if any.</summary>
        private NotificationRequest ReadAllHeaders(TdsReader r)
        {
            NotificationRequest notification = null;
            if (tdsVersion >= 0x72000000 && r.Length >= 4)
            {
                int start = r.Pos;
                int total = r.Int();
                while (r.Pos < start + total)
                {
                    int header = r.Pos;
                    int length = r.Int();
                    // Only the query-notification header is kept. The transaction descriptor
                    // header (type 2), which a real server matches against the session's open
                    // transaction, is skipped here.
                    if (r.UShort() == 0x0001)
                        notification = new NotificationRequest { Id = r.UcsChars(r.UShort() / 2), Options = r.UcsChars(r.UShort() / 2) };
                    r.Pos = header + length;
                }
                r.Pos = start + total;
            }
            return notification;
        }

        /// <summary>Whether the client has sent something (an attention) or gone while a request waits.</summary>
        private bool Interrupted() => client.Client.Poll(0, SelectMode.SelectRead);

        /// <summary>One or more RPC calls (stored procedures by name) in one request.</summary>
        private void Rpc(TdsReader r, TdsWriter reply)
        {
            NotificationRequest notification = ReadAllHeaders(r);
            while (!r.AtEnd)
            {
                string name;
                ushort nameLength = r.UShort();
                if (nameLength == 0xFFFF)
                {
                    ushort procId = r.UShort();
                    name = "#" + procId;    // sp_executesql and the other system procedures by number
                }
                else
                    name = r.UcsChars(nameLength);
                // Option flags such as with-recompile or no-metadata are read and ignored here,
                // whereas a real server acts on them.
                r.UShort();   // option flags
                var parameters = new List<RpcParameter>();
                while (!r.AtEnd && r.PeekByte() != 0x80 && r.PeekByte() != 0xFF && r.PeekByte() != 0xFE)
                {
                    var p = new RpcParameter { Name = r.BVarChar() };
                    byte status = r.Byte();
                    p.Output = (status & 0x01) != 0;
                    p.Type = r.TypeInfo();
                    p.Value = r.Value(p.Type);
                    parameters.Add(p);
                }
                Log($"session {spid}: RPC {name}({string.Join(", ", parameters.ConvertAll(p => p.Name + (p.Output ? " out" : "") + "=" + Show(p.Value)))})");
                bool more = !r.AtEnd;
                if (more) r.Byte();   // batch separator
                if (name == "#10" && parameters.Count > 0 && Broker.Handles(Convert.ToString(parameters[0].Value)))
                {
                    ExecuteSql(parameters, reply, more);
                    continue;
                }
                Bridge.TableUse tables = bridge.ProcedureTables(name);
                if (notification != null)
                {
                    Log($"  notification request {notification.Id} ({notification.Options}) on {string.Join(", ", tables.Read)}");
                    Broker.Subscribe(database, notification, tables.Read);
                }
                bridge.CallProcedure(name, parameters, reply, more);
                Broker.Changed(database, tables.Written);
            }
        }

        /// <summary>sp_executesql (@stmt, @params, then the statement's parameters) of Service Broker
        /// statements: run by Broker.cs, with their OUTPUT parameters sent back.</summary>
        private void ExecuteSql(List<RpcParameter> parameters, TdsWriter reply, bool more)
        {
            var variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 2; i < parameters.Count; i++) variables[parameters[i].Name] = parameters[i].Value;
            try
            {
                Broker.Run(database, Convert.ToString(parameters[0].Value), variables, reply, TdsConst.DoneInProc, Interrupted);
            }
            catch (InvalidOperationException e)
            {
                Log("  -> sp_executesql: " + e.Message);
                reply.Error(40000, 1, 16, e.Message, ServerName, "", 1);
                reply.Byte(TdsConst.ReturnStatus);
                reply.Int(-6);
                reply.Done(TdsConst.DoneProc, (ushort)(TdsConst.DoneError | (more ? TdsConst.DoneMore : 0)), TdsConst.CmdExecute, 0);
                return;
            }
            reply.Byte(TdsConst.ReturnStatus);
            reply.Int(0);
            for (int i = 2; i < parameters.Count; i++)
                if (parameters[i].Output)
                    reply.ReturnValue(i, parameters[i].Name, parameters[i].Type, variables[parameters[i].Name]);
            reply.Done(TdsConst.DoneProc, more ? TdsConst.DoneMore : TdsConst.DoneFinal, TdsConst.CmdExecute, 0);
        }

        private static string Show(object v)
        {
            if (v is DBNull) return "NULL";
            if (v is byte[] b) return "0x" + BitConverter.ToString(b).Replace("-", "");
            string s = Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
            return s.Length > 60 ? s.Substring(0, 60) + "..." : s;
        }

        /// <summary>A plain SQL batch: run as it is on MariaDB.</summary>
        private void Batch(TdsReader r, TdsWriter reply)
        {
            NotificationRequest notification = ReadAllHeaders(r);
            string text = r.UcsChars((r.Length - r.Pos) / 2);
            Log($"session {spid}: batch {text}");
            if (Broker.Handles(text))
            {
                try
                {
                    Broker.Run(database, text, new Dictionary<string, object>(), reply, TdsConst.Done, Interrupted);
                    reply.Done(TdsConst.Done, TdsConst.DoneFinal, 0, 0);
                }
                catch (InvalidOperationException e)
                {
                    Log("  -> batch: " + e.Message);
                    reply.Error(40000, 1, 16, e.Message, ServerName, "", 1);
                    reply.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                }
                return;
            }
            Bridge.TableUse tables = bridge.Tables(text);
            if (notification != null) Broker.Subscribe(database, notification, tables.Read);
            bridge.RunBatch(text, reply);
            Broker.Changed(database, tables.Written);
        }

        /// <summary>A transaction manager request: begin, commit or roll back a transaction, on
        /// MariaDB too; the reply's ENVCHANGE gives the client the transaction's descriptor.</summary>
        private void TransactionManager(TdsReader r, TdsWriter reply)
        {
            ReadAllHeaders(r);
            ushort request = r.UShort();
            Log($"session {spid}: transaction request {request}");
            try
            {
                switch (request)
                {
                    case TdsConst.TmBeginXact:
                        // The isolation level and transaction name that follow the request type
                        // are not read. The transaction therefore runs with whatever isolation
                        // MariaDB's session has, while a real server applies the requested level
                        // and name.
                        bridge.Transaction("START TRANSACTION");
                        transaction = BitConverter.GetBytes(((long)spid << 32) | (uint)Environment.TickCount);
                        reply.EnvChangeBytes(8, transaction);
                        break;
                    case TdsConst.TmCommitXact:
                    case TdsConst.TmRollbackXact:
                        bridge.Transaction(request == TdsConst.TmCommitXact ? "COMMIT" : "ROLLBACK");
                        reply.EnvChangeBytes((byte)(request == TdsConst.TmCommitXact ? 9 : 10), new byte[0], transaction);
                        transaction = null;
                        break;
                    // A real server also serves the other transaction manager requests, such as
                    // getting the DTC address, propagating or promoting a transaction, and save
                    // points; here they end in error 40000.
                    default:
                        reply.Error(40000, 1, 16, $"Transaction manager request {request} is not supported by this server.", ServerName, "", 1);
                        reply.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                        return;
                }
            }
            catch (MySqlException e)
            {
                // Errors from MariaDB reach the client as MariaDB's own error number plus 100000,
                // not as the SQL Server error numbers a real server would send.
                reply.Error(100000 + e.Number, 1, 16, e.Message, ServerName, "", 1);
                reply.Done(TdsConst.Done, TdsConst.DoneError, 0, 0);
                return;
            }
            reply.Done(TdsConst.Done, TdsConst.DoneFinal, 0, 0);
        }
    }

    internal sealed class RpcParameter
    {
        public string Name;
        public bool Output;
        public TdsType Type;
        public object Value;
    }
}
