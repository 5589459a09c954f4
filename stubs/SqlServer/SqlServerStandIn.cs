// SQL Server stand-in. SQL Server does not run on these machines, so this small program speaks
// its wire protocol (TDS 7.4 as System.Data.SqlClient sends it, Encrypt=false, no TLS) on a
// loopback port and carries out, on in-memory tables seeded from a JSON file, the statements the
// pre-parser service sends (Statements.cs). It is not a SQL engine: a statement it does not know
// is answered with a SQL error naming it. Written from the public MS-TDS specification and the
// callers in 008/006.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace PrisaZa.Stubs.SqlServer
{
    /// <summary>
    /// The stand-in server, usable in-process (tests) or from Program.Main:
    /// Start(port, seedPath) listens on 127.0.0.1:port (0 picks a free port, see Port), Stop closes it.
    /// </summary>
    public sealed class SqlServerStandIn : IDisposable
    {
        private const string ServerName = "SqlServerStandIn";
        private TcpListener listener;
        private Thread acceptThread;
        private readonly List<TcpClient> clients = new List<TcpClient>();

        public Database Database { get; private set; }
        public int Port { get; private set; }

        /// <summary>When set, the dump (Database.Dump) is written to this file after each change and on Stop.</summary>
        public string DumpPath { get; set; }

        /// <summary>Text messages (connections, unknown statements); Program writes them to the console.</summary>
        public Action<string> Log { get; set; } = _ => { };

        public void Start(int port, string seedPath)
        {
            Database = new Database();
            if (!string.IsNullOrEmpty(seedPath)) Database.Seed(seedPath);
            // Only the loopback address is listened on, so unlike SQL Server no other machine can
            // connect.
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            acceptThread = new Thread(Accept) { IsBackground = true, Name = "SqlServerStandIn" };
            acceptThread.Start();
            WriteDump();
        }

        public void Stop()
        {
            listener?.Stop();
            lock (clients)
            {
                foreach (var c in clients) c.Close();
                clients.Clear();
            }
            WriteDump();
            listener = null;
        }

        public void Dispose() => Stop();

        private readonly object dumpLock = new object();

        private void WriteDump()
        {
            if (DumpPath == null || Database == null) return;
            lock (dumpLock)
            {
                try { File.WriteAllText(DumpPath, Database.Dump()); }
                catch (Exception e) { Log($"dump not written: {e.Message}"); }
            }
        }

        private void Accept()
        {
            var l = listener;
            while (true)
            {
                TcpClient client;
                try { client = l.AcceptTcpClient(); }
                catch (Exception) { return; }
                client.NoDelay = true;
                lock (clients) clients.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            var session = new Session(this, client.GetStream());
            try { session.Run(); }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is SocketException) { }
            catch (Exception e) { Log($"connection ended: {e}"); }
            finally
            {
                session.RollbackOpenTransaction();
                lock (clients) clients.Remove(client);
                client.Close();
            }
        }

        /// <summary>One client connection.</summary>
        private sealed class Session
        {
            private readonly SqlServerStandIn server;
            private readonly Stream stream;
            private int packetSize = 4096;
            private Transaction transaction;
            private long transactionId;
            private static long transactionCounter;

            public Session(SqlServerStandIn server, Stream stream) { this.server = server; this.stream = stream; }

            public void Run()
            {
                TdsMessage message;
                while ((message = Tds.ReadMessage(stream)) != null)
                {
                    var reply = new TokenWriter();
                    // A reset request only rolls back the open transaction here, while SQL Server
                    // also resets the rest of the session's state.
                    if (message.Reset) RollbackOpenTransaction();
                    switch (message.Type)
                    {
                        case Tds.PreLogin: Tds.WriteMessage(stream, Tds.Reply, PreLoginReply(), packetSize); continue;
                        case Tds.Login7: Login(message.Data, reply); continue;
                        case Tds.SqlBatch: Batch(message.Data, reply); break;
                        case Tds.Rpc: Rpc(message.Data, reply); break;
                        case Tds.TransactionManager: TransactionRequest(message.Data, reply); break;
                        case Tds.Attention: reply.Done(0xFD, TokenWriter.DoneAttention, 0, 0); break;
                        default:
                            reply.Error(50000, 16, $"SQL Server stand-in: TDS message type 0x{message.Type:X2} is not supported.", ServerName);
                            reply.Done(0xFD, TokenWriter.DoneError, 0, 0);
                            break;
                    }
                    Tds.WriteMessage(stream, Tds.Reply, reply.ToArray(), packetSize);
                }
            }

            public void RollbackOpenTransaction()
            {
                if (transaction == null) return;
                lock (server.Database.Lock) transaction.Rollback();
                transaction = null;
                server.WriteDump();
            }

            private static byte[] PreLoginReply()
            {
                // Options VERSION, ENCRYPTION (2 = not supported, so nothing is encrypted), INSTOPT, MARS.
                var data = new byte[] { 15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 };
                var options = new (byte token, int length)[] { (0, 6), (1, 1), (2, 1), (4, 1) };
                var header = new List<byte>();
                var offset = options.Length * 5 + 1;
                foreach (var (token, length) in options)
                {
                    header.AddRange(new[] { token, (byte)(offset >> 8), (byte)offset, (byte)(length >> 8), (byte)length });
                    offset += length;
                }
                header.Add(0xFF);
                return header.Concat(data).ToArray();
            }

            /// <summary>
            /// The user name and password are never read, so every login succeeds. The requested
            /// database is also accepted without checking that it exists, whereas SQL Server checks
            /// both and refuses the login otherwise.
            /// </summary>
            private void Login(byte[] data, TokenWriter reply)
            {
                var requested = BitConverter.ToInt32(data, 8);
                var dbOffset = BitConverter.ToUInt16(data, 68);
                var dbLength = BitConverter.ToUInt16(data, 70);
                var database = dbLength > 0 ? Encoding.Unicode.GetString(data, dbOffset, dbLength * 2) : "master";
                reply.EnvChange(1, database, "master");
                reply.EnvChangeBinary(7, Tds.Collation, new byte[0]);
                reply.LoginAck(ServerName);
                var size = Math.Max(512, Math.Min(32767, requested == 0 ? 4096 : requested));
                reply.EnvChange(4, size.ToString(), packetSize.ToString());
                reply.Done(0xFD, 0, 0, 0);
                // The reply itself still goes out in packets of the old size; later ones use the new one.
                Tds.WriteMessage(stream, Tds.Reply, reply.ToArray(), packetSize);
                packetSize = size;
            }

            private void TransactionRequest(byte[] data, TokenWriter reply)
            {
                var r = new TdsReader(data);
                r.SkipAllHeaders();
                var request = r.UShort();
                switch (request)
                {
                    case 5: // TM_BEGIN_XACT
                        RollbackOpenTransaction();
                        transaction = new Transaction();
                        transactionId = Interlocked.Increment(ref transactionCounter);
                        reply.EnvChangeBinary(8, BitConverter.GetBytes(transactionId), new byte[0]);
                        break;
                    case 7: // TM_COMMIT_XACT
                    case 8: // TM_ROLLBACK_XACT
                        if (request == 8) RollbackOpenTransaction();
                        transaction = null;
                        reply.EnvChangeBinary((byte)(request == 7 ? 9 : 10), new byte[0], BitConverter.GetBytes(transactionId));
                        break;
                    default:
                        reply.Error(50000, 16, $"SQL Server stand-in: transaction request {request} is not supported.", ServerName);
                        reply.Done(0xFD, TokenWriter.DoneError, 0, 0);
                        return;
                }
                reply.Done(0xFD, 0, 0, 0);
            }

            private void Batch(byte[] data, TokenWriter reply)
            {
                var r = new TdsReader(data);
                r.SkipAllHeaders();
                var sql = r.Unicode((data.Length - r.Position) / 2);
                var exec = Execute(sql, reply, new Dictionary<string, object>());
                if (exec == null)
                {
                    reply.Done(0xFD, TokenWriter.DoneError, 0, 0);
                    return;
                }
                if (exec.Results.Count == 0) reply.Done(0xFD, 0, 0, 0);
                for (var i = 0; i < exec.Results.Count; i++)
                    WriteResult(reply, exec.Results[i], 0xFD, i < exec.Results.Count - 1 ? TokenWriter.DoneMore : (ushort)0);
            }

            private void Rpc(byte[] data, TokenWriter reply)
            {
                var r = new TdsReader(data);
                r.SkipAllHeaders();
                var nameLength = r.UShort();
                var procedure = nameLength == 0xFFFF ? (r.UShort() == 10 ? "sp_executesql" : "?") : r.Unicode(nameLength);
                r.UShort(); // option flags
                var parameters = new List<(string name, bool output, TypeInfo type, object value)>();
                while (!r.AtEnd)
                {
                    var name = r.BVarChar();
                    var status = r.Byte();
                    var type = TypeInfo.Read(r);
                    parameters.Add((name, (status & 0x01) != 0, type, type.ReadValue(r)));
                }
                // Only sp_executesql, given by name or by its procedure number, is run here,
                // whereas SQL Server would run any stored procedure named in the request.
                if (!string.Equals(procedure, "sp_executesql", StringComparison.OrdinalIgnoreCase) || parameters.Count == 0)
                {
                    reply.Error(50000, 16, $"SQL Server stand-in: only sp_executesql is supported, not '{procedure}'.", ServerName);
                    reply.Done(0xFE, TokenWriter.DoneError, 0, 0);
                    return;
                }
                var values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // The second parameter, the declaration list, is never read, so each value keeps
                // the type the client sent instead of being converted to its declared type.
                foreach (var p in parameters.Skip(2)) values[p.name] = p.value;
                var exec = Execute(parameters[0].value as string, reply, values);
                if (exec == null)
                {
                    reply.Done(0xFE, TokenWriter.DoneError, 0, 0);
                    return;
                }
                foreach (var result in exec.Results) WriteResult(reply, result, 0xFF, TokenWriter.DoneMore);
                reply.ReturnStatus(0);
                for (var i = 2; i < parameters.Count; i++)
                    if (parameters[i].output)
                        reply.ReturnValue((ushort)i, parameters[i].name, TypeOf(parameters[i].type), exec.Parameters[parameters[i].name]);
                reply.Done(0xFE, 0, 0, 0);
            }

            /// <summary>Runs one statement under the database lock; on a SQL error writes it and returns null.</summary>
            private Exec Execute(string sql, TokenWriter reply, Dictionary<string, object> parameters)
            {
                var exec = new Exec { Db = server.Database, Transaction = transaction, Parameters = parameters };
                try
                {
                    // The database lock is held only for the one statement, not until commit.
                    // Other connections can therefore change rows that an open transaction has
                    // already changed, where SQL Server would make them wait until that
                    // transaction ends.
                    lock (server.Database.Lock) Statements.Run(sql, exec);
                }
                catch (SqlError e)
                {
                    server.Log(e.Message);
                    // Every error goes out as number 50000 with severity 16, whatever number SQL
                    // Server itself would give.
                    reply.Error(50000, 16, e.Message, ServerName);
                    return null;
                }
                catch (Exception e)
                {
                    server.Log("statement failed: " + e);
                    reply.Error(50000, 16, "SQL Server stand-in: statement failed: " + e.Message, ServerName);
                    return null;
                }
                if (exec.Changed) server.WriteDump();
                return exec;
            }

            private static void WriteResult(TokenWriter reply, Result result, byte doneToken, ushort more)
            {
                if (result.Columns != null)
                {
                    reply.ColumnMetadata(result.Columns);
                    foreach (var row in result.Rows) reply.Row(result.Columns, row);
                }
                reply.Done(doneToken, (ushort)(more | TokenWriter.DoneCount), result.Command, result.Count);
            }

            private static SqlType TypeOf(TypeInfo t)
            {
                switch (t.Code)
                {
                    case 0x26: case 0x7F: case 0x38: case 0x34:
                        return t.MaxLength == 8 ? SqlType.BigInt : t.MaxLength == 4 ? SqlType.Int : SqlType.SmallInt;
                    case 0x68: case 0x32: return SqlType.Bit;
                    case 0x6F: case 0x3D: return SqlType.DateTime;
                    case 0x24: return SqlType.Guid;
                    default: return SqlType.NVarChar;
                }
            }
        }
    }
}
