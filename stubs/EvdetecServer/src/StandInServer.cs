// Stand-in of the remote Evdetec server that Evdetec.DAL talks to. It answers the commands of
// Evdetec.DAL.Links.Commands over TLS on 127.0.0.1 (one JSON line in, one JSON line out, one
// request per connection) and keeps every account, session, key, file, share, unit and advert in
// memory. Every account is Free; nothing here grants a paid licence or a dongle expiry.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Evdetec.DAL.Requests;
using Evdetec.DAL.Responses;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Evdetec.Server
{
    /// <summary>
    /// The in-memory server. Start() listens in the background; Dispose() stops it.
    /// </summary>
    public partial class StandInServer : IDisposable
    {
        #region Fields

        private static readonly JsonSerializerSettings _jsonSettings =
            new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, Formatting = Formatting.None };

        private static readonly UTF8Encoding _utf8 = new UTF8Encoding(false);

        /// <summary>
        /// A session idle for longer than this is expired.
        /// </summary>
        private static readonly TimeSpan _sessionTimeout = TimeSpan.FromMinutes(30);

        private readonly object _lock = new object();
        private readonly Dictionary<string, Handler> _handlers = new Dictionary<string, Handler>();
        private readonly Dictionary<string, string> _mailed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private TcpListener _listener;
        private X509Certificate2 _certificate;
        private volatile bool _stopped;

        #endregion

        public StandInServer(int port = 0)
        {
            Port = port;
            RegisterCommands();
        }

        #region Properties

        public int Port { get; private set; }

        #endregion

        #region Methods

        public void Start()
        {
            _certificate = new X509Certificate2(FindCertificate(), String.Empty);
            _listener = new TcpListener(IPAddress.Loopback, Port);
            _listener.Start();
            Port = ((IPEndPoint) _listener.LocalEndpoint).Port;
            new Thread(AcceptLoop) { IsBackground = true, Name = "EvdetecServer" }.Start();
        }

        public void Dispose()
        {
            _stopped = true;
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        /// <summary>
        /// The last registration code or restored password "e-mailed" to the login, or null.
        /// </summary>
        public string GetMailedText(string login)
        {
            lock (_lock)
            {
                string text;
                return _mailed.TryGetValue(login ?? String.Empty, out text) ? text : null;
            }
        }

        private void Mail(string login, string what, string text)
        {
            _mailed[login] = text;
            Console.WriteLine("[mail to {0}] {1}: {2}", login, what, text);
        }

        private static string FindCertificate()
        {
            // The assembly's own folder (CodeBase: test runners may run a shadow copy), then the
            // application and current folders.
            var starts = new[] { Path.GetDirectoryName(new Uri(typeof(StandInServer).Assembly.CodeBase).LocalPath),
                                 AppDomain.CurrentDomain.BaseDirectory, Environment.CurrentDirectory };
            foreach (string start in starts)
            {
                for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    foreach (string candidate in new[] { Path.Combine(dir.FullName, "certs", "server.pfx"),
                                                         Path.Combine(dir.FullName, "stubs", "EvdetecServer", "certs", "server.pfx") })
                    {
                        if (File.Exists(candidate))
                        {
                            return candidate;
                        }
                    }
                }
            }
            throw new FileNotFoundException("stubs/EvdetecServer/certs/server.pfx not found; run stubs/EvdetecServer/make-cert.sh");
        }

        private void AcceptLoop()
        {
            while (!_stopped)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    if (_stopped)
                    {
                        return;
                    }
                    continue;
                }
                // A thread of its own, so a slow handshake never holds up other connections.
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        /// <summary>
        /// One connection: TLS handshake, one request line, one response line, close.
        /// </summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (var ssl = new SslStream(client.GetStream(), false))
                {
                    client.ReceiveTimeout = client.SendTimeout = 30000;
                    ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                    string line = new StreamReader(ssl, _utf8).ReadLine();
                    if (line == null)
                    {
                        return;
                    }
                    byte[] reply = _utf8.GetBytes(Handle(line) + "\n");
                    ssl.Write(reply, 0, reply.Length);
                    ssl.Flush();
                }
            }
            catch (Exception ex)
            {
                if (!_stopped)
                {
                    Console.Error.WriteLine("Connection failed: {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Reads the Request envelope, picks the RequestParam subtype by command and runs its
        /// handler under the state lock.
        /// </summary>
        private string Handle(string requestJson)
        {
            var response = new Response(Response.ResultInvalid);
            try
            {
                // Dates stay strings: "ttl" and the like are passed on exactly as the client wrote them.
                var json = JsonConvert.DeserializeObject<JObject>(requestJson, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                var request = new Request((string) json["session_id"], (string) json["request_cmd"], null);
                response.RequestCommand = request.Command;
                response.SessionId = request.SessionId;

                Handler handler;
                if (request.Command == null || !_handlers.TryGetValue(request.Command, out handler))
                {
                    throw new ServerException(2, "Unknown command.");
                }
                request.Param = (RequestParam) ((json["request_param"] as JObject) ?? new JObject()).ToObject(handler.ParamType);

                lock (_lock)
                {
                    var call = new Call { SessionId = request.SessionId };
                    if (handler.NeedsSession)
                    {
                        call.User = CheckSession(call);
                    }
                    response.Param = handler.Run(request.Param, call);
                    response.SessionId = call.SessionId;
                }
                response.Result = Response.ResultValid;
            }
            catch (ServerException ex)
            {
                response.Param = new ResponseParam { ErrMsg = ex.Message, ErrMsgId = ex.Id, DetailErrMsg = ex.Message };
            }
            catch (Exception ex)
            {
                response.Param = new ResponseParam { ErrMsg = "Invalid request.", ErrMsgId = 3, DetailErrMsg = ex.Message };
            }
            return JsonConvert.SerializeObject(response, _jsonSettings);
        }

        #endregion

        #region Nested types

        /// <summary>
        /// What a handler knows about the call; login and logout change SessionId.
        /// </summary>
        private class Call
        {
            public string SessionId;
            public Account User;
        }

        private class Handler
        {
            public Type ParamType;
            public bool NeedsSession;
            public Func<RequestParam, Call, ResponseParam> Run;
        }

        /// <summary>
        /// Becomes an error reply: request_result 0, err_msg/detail_err_msg = Message, id_err_msg = Id.
        /// </summary>
        private class ServerException : Exception
        {
            public ServerException(int id, string message) : base(message)
            {
                Id = id;
            }

            public int Id { get; private set; }
        }

        #endregion
    }
}
