// Stands in for SQL Server's Service Broker and query notifications, as System.Data.SqlClient's
// SqlDependency uses them: the broker check (sys.databases.is_broker_enabled), the queue, service
// and activation procedure SqlDependency.Start creates, its dialog and conversation timer,
// WAITFOR(RECEIVE ...) on the queue and END CONVERSATION; the query-notification request a command
// carries (a subscription), and, when a later call writes a table the subscribed call read, a
// QueryNotification message on the subscriber's queue. Kept in memory, for every session of this
// server; Session.cs hands it the statements and calls that are its.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Text.RegularExpressions;
using System.Threading;

namespace SqlServerStandIn
{
    /// <summary>A query-notification request: the ALL_HEADERS header of a request (Session.cs).</summary>
    internal sealed class NotificationRequest
    {
        public string Id;        // what the notification message gives back
        public string Options;   // Service="<name>";Local Database="<database>"
    }

    internal static class Broker
    {
        private const string Name = @"(\[(?:[^\]]|\]\])+\]|[\w@#$]+)";
        private const string Literal = @"(N?'(?:[^']|'')*'|@\w+)";
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;

        private static readonly Regex Statement = new Regex(
            @"(?<check>select\s+is_broker_enabled\s+from\s+sys\.databases\s+where\s+database_id\s*=\s*db_id\(\s*\))" +
            @"|(?<queue>CREATE\s+QUEUE\s+" + Name + @"(?:\s+WITH\s+ACTIVATION\s*\(\s*PROCEDURE_NAME\s*=\s*" + Name + @")?)" +
            @"|(?<service>CREATE\s+SERVICE\s+" + Name + @"\s+ON\s+QUEUE\s+" + Name + ")" +
            @"|(?<dialog>BEGIN\s+DIALOG\s+(?:CONVERSATION\s+)?(@\w+)\s+FROM\s+SERVICE\s+" + Name + @"\s+TO\s+SERVICE\s+" + Literal + ")" +
            @"|(?<timer>BEGIN\s+CONVERSATION\s+TIMER\s*\(\s*" + Literal + @"\s*\)\s*TIMEOUT\s*=\s*(\d+))" +
            @"|(?<end>END\s+CONVERSATION\s+" + Literal + ")" +
            @"|(?<receive>WAITFOR\s*\(\s*RECEIVE\s+TOP\s*\(\s*(\d+)\s*\)\s*(.+?)\s+FROM\s+" + Name + @"\s*\)\s*,\s*TIMEOUT\s+(\d+|@\w+))" +
            @"|(?<drop>DROP\s+(SERVICE|QUEUE|PROCEDURE)\s+" + Name + ")",
            Options);

        // A procedure in SQL Server's own language (CREATE PROCEDURE name AS ...): SqlDependency's
        // activation procedure. MariaDB can't run it; it is kept with its queue.
        private static readonly Regex TsqlProcedure = new Regex(@"^\s*CREATE\s+PROCEDURE\s+" + Name + @"\s+AS\b(.*)$", Options);

        private const string QueryNotificationType = "http://schemas.microsoft.com/SQL/Notifications/QueryNotification";

        private sealed class Queue
        {
            public string Activation;
            public readonly LinkedList<Message> Messages = new LinkedList<Message>();
        }

        private sealed class Message
        {
            public string Type;
            public Guid Conversation;
            public string Body;
        }

        private sealed class Subscription
        {
            public string Database, Id, Service, ServiceDatabase;
            public HashSet<string> Tables;
        }

        // Everything below is guarded by this lock; a RECEIVE waits on it for a message.
        private static readonly object gate = new object();
        // Keys are "database\0name", case-insensitive as SQL Server's default collation.
        private static readonly Dictionary<string, Queue> queues = new Dictionary<string, Queue>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> services = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly Dictionary<string, string> procedures = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly HashSet<Guid> conversations = new HashSet<Guid>();
        private static readonly List<Subscription> subscriptions = new List<Subscription>();
        private static int notificationId;

        private static string Key(string database, string name) => database + "\0" + name;

        private static string Unquote(string name)
        {
            if (name.StartsWith("[")) return name.Substring(1, name.Length - 2).Replace("]]", "]");
            if (name.StartsWith("N'")) name = name.Substring(1);
            if (name.StartsWith("'")) return name.Substring(1, name.Length - 2).Replace("''", "'");
            return name;
        }

        private static object Argument(string text, IDictionary<string, object> variables)
        {
            if (!text.StartsWith("@")) return Unquote(text);
            object v;
            if (!variables.TryGetValue(text, out v)) throw new InvalidOperationException($"Must declare the scalar variable \"{text}\".");
            return v;
        }

        /// <summary>Whether a batch (or sp_executesql statement) is the broker's, not MariaDB's: a
        /// DROP PROCEDURE alone is MariaDB's, beside a broker statement it is of a kept procedure.</summary>
        public static bool Handles(string text) => TsqlProcedure.IsMatch(text) ||
            Statement.Matches(text).Cast<Match>().Any(m => !m.Groups[15].Value.Equals("PROCEDURE", StringComparison.OrdinalIgnoreCase));

        /// <summary>Runs the broker statements of a batch in their order: each result set is written
        /// with the given DONE token; OUTPUT variables are set in variables. The IF guards SqlDependency
        /// puts around CREATE QUEUE and CREATE SERVICE (create when missing) are what CREATE does here;
        /// its GRANT is to a role this server doesn't have, so it is skipped as SQL Server skips it.</summary>
        public static void Run(string database, string text, IDictionary<string, object> variables, TdsWriter reply, byte doneToken, Func<bool> interrupted)
        {
            Match procedure = TsqlProcedure.Match(text);
            if (procedure.Success)
            {
                lock (gate) procedures[Key(database, Unquote(procedure.Groups[1].Value))] = procedure.Groups[2].Value;
                return;
            }
            foreach (Match m in Statement.Matches(text))
            {
                if (m.Groups["check"].Success)
                {
                    // Every database of this server has its broker enabled.
                    var column = TdsType.Of(TdsConst.BitN, 1);
                    Columns(reply, Tuple.Create("is_broker_enabled", column));
                    reply.Byte(TdsConst.Row);
                    reply.Value(column, true);
                    reply.Done(doneToken, (ushort)(TdsConst.DoneMore | TdsConst.DoneCount), TdsConst.CmdSelect, 1);
                    continue;
                }
                lock (gate)
                {
                    if (m.Groups["queue"].Success)
                    {
                        string name = Key(database, Unquote(m.Groups[1].Value));
                        if (!queues.ContainsKey(name))
                            queues[name] = new Queue { Activation = m.Groups[2].Success ? Unquote(m.Groups[2].Value) : null };
                    }
                    else if (m.Groups["service"].Success)
                    {
                        string queue = Key(database, Unquote(m.Groups[4].Value));
                        if (!queues.ContainsKey(queue)) throw new InvalidOperationException($"The queue '{Unquote(m.Groups[4].Value)}' does not exist.");
                        string name = Key(database, Unquote(m.Groups[3].Value));
                        if (!services.ContainsKey(name)) services[name] = queue;
                    }
                    else if (m.Groups["dialog"].Success)
                    {
                        if (!services.ContainsKey(Key(database, Unquote(m.Groups[6].Value))))
                            throw new InvalidOperationException($"Service '{Unquote(m.Groups[6].Value)}' does not exist.");
                        Guid handle = Guid.NewGuid();
                        conversations.Add(handle);
                        variables[m.Groups[5].Value] = handle;
                    }
                    else if (m.Groups["timer"].Success)
                    {
                        // The timer of SqlDependency's dialog, renewed with each wait on its queue so that
                        // it fires only when the client is gone; the stand-in keeps a queue until it is
                        // dropped, so the timer is not kept.
                        Guid handle = ToGuid(Argument(m.Groups[8].Value, variables));
                        if (!conversations.Contains(handle)) throw new InvalidOperationException($"The conversation handle \"{handle}\" is not found.");
                    }
                    else if (m.Groups["end"].Success)
                        conversations.Remove(ToGuid(Argument(m.Groups[10].Value, variables)));
                    else if (m.Groups["drop"].Success)
                    {
                        string name = Key(database, Unquote(m.Groups[16].Value));
                        switch (m.Groups[15].Value.ToUpperInvariant())
                        {
                            case "SERVICE": services.Remove(name); break;
                            case "QUEUE": queues.Remove(name); break;
                            default: procedures.Remove(name); break;
                        }
                    }
                }
                if (m.Groups["receive"].Success)
                {
                    object timeout = Argument(m.Groups[14].Value, variables);
                    Receive(database, int.Parse(m.Groups[11].Value), m.Groups[12].Value, Unquote(m.Groups[13].Value),
                        Convert.ToInt32(timeout), reply, doneToken, interrupted);
                }
            }
        }

        private static Guid ToGuid(object v) => v is Guid g ? g : new Guid(Convert.ToString(v));

        /// <summary>WAITFOR(RECEIVE TOP(n) columns FROM queue), TIMEOUT ms: the first messages of the
        /// queue, waiting for one up to the timeout (-1: no limit), or until the client sends something
        /// (an attention) or goes away. Written as one result set, empty when nothing came.</summary>
        private static void Receive(string database, int top, string columnList, string queueName, int timeout,
            TdsWriter reply, byte doneToken, Func<bool> interrupted)
        {
            // message_type_name, conversation_handle, message_body, each perhaps cast AS XML and named AS alias
            var columns = new List<Tuple<string, string, TdsType>>();
            foreach (string c in columnList.Split(','))
            {
                Match m = Regex.Match(c.Trim(), @"^(?:cast\s*\(\s*(\w+)\s+AS\s+XML\s*\)|(\w+))(?:\s+(?:AS\s+)?(\w+))?$", RegexOptions.IgnoreCase);
                if (!m.Success) throw new InvalidOperationException($"Incorrect syntax near '{c.Trim()}'.");
                string source = (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).ToLowerInvariant();
                TdsType type = m.Groups[1].Success ? TdsType.Of(TdsConst.Xml, TdsConst.MaxLen)
                    : source == "conversation_handle" ? TdsType.Of(TdsConst.Guid, 16)
                    : source == "message_body" ? TdsType.Of(TdsConst.BigVarBinary, TdsConst.MaxLen)
                    : TdsType.NVarChar(512);
                if (source != "message_type_name" && source != "conversation_handle" && source != "message_body")
                    throw new InvalidOperationException($"Invalid column name '{source}'.");
                columns.Add(Tuple.Create(m.Groups[3].Success ? m.Groups[3].Value : source, source, type));
            }

            var received = new List<Message>();
            DateTime until = timeout < 0 ? DateTime.MaxValue : DateTime.Now.AddMilliseconds(timeout);
            lock (gate)
            {
                // A client that has given up waiting (its attention is in) takes no message.
                while (top > 0 && !interrupted())
                {
                    Queue queue;
                    if (!queues.TryGetValue(Key(database, queueName), out queue))
                        throw new InvalidOperationException($"Cannot find the queue '{queueName}', because it does not exist or you do not have permission.");
                    if (queue.Messages.Count > 0)
                    {
                        while (queue.Messages.Count > 0 && received.Count < top)
                        {
                            received.Add(queue.Messages.First.Value);
                            queue.Messages.RemoveFirst();
                        }
                        break;
                    }
                    TimeSpan left = until - DateTime.Now;
                    if (left <= TimeSpan.Zero) break;
                    Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(200) ? left : TimeSpan.FromMilliseconds(200));
                }
            }

            Columns(reply, columns.Select(c => Tuple.Create(c.Item1, c.Item3)).ToArray());
            foreach (Message message in received)
            {
                reply.Byte(TdsConst.Row);
                foreach (var c in columns)
                {
                    if (c.Item2 == "message_type_name") reply.Value(c.Item3, message.Type);
                    else if (c.Item2 == "conversation_handle") reply.Value(c.Item3, message.Conversation);
                    else if (c.Item3.Type == TdsConst.Xml) reply.Value(c.Item3, message.Body);
                    else reply.Value(c.Item3, TdsConst.Unicode.GetBytes(message.Body));
                }
            }
            reply.Done(doneToken, (ushort)(TdsConst.DoneMore | TdsConst.DoneCount), TdsConst.CmdSelect, received.Count);
        }

        private static void Columns(TdsWriter reply, params Tuple<string, TdsType>[] columns)
        {
            reply.Byte(TdsConst.ColMetadata);
            reply.UShort(columns.Length);
            foreach (var c in columns)
            {
                reply.UInt(c.Item2.UserType);
                reply.UShort(0x0001);   // nullable
                reply.TypeInfo(c.Item2);
                reply.BVarChar(c.Item1);
            }
        }

        /// <summary>Registers a command's notification request for the tables its call reads.</summary>
        public static void Subscribe(string database, NotificationRequest request, IEnumerable<string> tables)
        {
            string service = null, serviceDatabase = database;
            foreach (string option in request.Options.Split(';'))
            {
                int eq = option.IndexOf('=');
                if (eq < 0) continue;
                string key = option.Substring(0, eq).Trim(), value = option.Substring(eq + 1).Trim().Trim('"');
                if (key.Equals("service", StringComparison.OrdinalIgnoreCase)) service = value;
                else if (key.Equals("local database", StringComparison.OrdinalIgnoreCase)) serviceDatabase = value;
            }
            if (service == null) throw new InvalidOperationException("The query notification options name no service.");
            lock (gate)
                subscriptions.Add(new Subscription
                {
                    Database = database, Id = request.Id, Service = service, ServiceDatabase = serviceDatabase,
                    Tables = new HashSet<string>(tables, StringComparer.OrdinalIgnoreCase),
                });
        }

        /// <summary>A call in the database wrote these tables ("insert", "update", "delete" or
        /// "truncate" each): every subscription that read one of them fires, once, with a
        /// QueryNotification message on its service's queue.</summary>
        public static void Changed(string database, IDictionary<string, string> written)
        {
            if (written.Count == 0) return;
            lock (gate)
            {
                foreach (Subscription s in subscriptions.ToArray())
                {
                    string table = s.Database.Equals(database, StringComparison.OrdinalIgnoreCase) ? s.Tables.FirstOrDefault(written.ContainsKey) : null;
                    if (table == null) continue;
                    subscriptions.Remove(s);
                    string queue;
                    Queue q;
                    if (!services.TryGetValue(Key(s.ServiceDatabase, s.Service), out queue) || !queues.TryGetValue(queue, out q))
                        continue;   // the service is gone: the notification can't be delivered
                    Guid conversation = Guid.NewGuid();
                    conversations.Add(conversation);
                    // The message's text is read by the client as XML once more, so the id is escaped twice.
                    string body = "<qn:QueryNotification xmlns:qn=\"" + QueryNotificationType + "\" id=\"" + (++notificationId) +
                        "\" type=\"change\" source=\"data\" info=\"" + written[table] + "\"><qn:Message>" +
                        SecurityElement.Escape(SecurityElement.Escape(s.Id)) + "</qn:Message></qn:QueryNotification>";
                    q.Messages.AddLast(new Message { Type = QueryNotificationType, Conversation = conversation, Body = body });
                }
                Monitor.PulseAll(gate);
            }
        }
    }
}
