// Stand-in for the game server (not in the repo, and not rebuilt here): a small TCP server on
// 127.0.0.1 that takes the client's uLink stand-in connection, answers it with the game mode
// named by the GameMode setting (approval data), and records the RPCs the client sends. It speaks
// the uLink stand-in's own frames (stubs/uLink/Wire.cs). Tests start it in-process; Program.Main
// runs it on its own.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using uLink;

namespace GameServer
{
    /// <summary>An RPC as the server got it.</summary>
    public sealed class ReceivedRpc
    {
        public int player;
        public int viewID;
        public string name;
        public string target;
        /// <summary>The arguments; one of a type this side does not know is its bytes.</summary>
        public object[] args;
        public string[] argTypes;

        public override string ToString()
        {
            string[] shown = new string[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                shown[i] = args[i] is byte[] && argTypes[i] != typeof(byte[]).FullName
                    ? argTypes[i] + "(" + ((byte[])args[i]).Length + " bytes)"
                    : args[i] is string ? "\"" + args[i] + "\"" : Convert.ToString(args[i]);
            }
            return name + "(" + string.Join(", ", shown) + ") on view " + viewID + " to " + target + " from player " + player;
        }
    }

    public sealed class Server
    {
        /// <summary>The game mode the default tfu_mod.ini names.</summary>
        public const string DefaultGameMode = "Autobot_Interior_InnerBase";
        public const int DefaultPort = 7001;

        private readonly List<ReceivedRpc> rpcs = new List<ReceivedRpc>();
        private readonly List<object[]> logins = new List<object[]>();
        private readonly List<Client> clients = new List<Client>();
        private TcpListener listener;
        private int nextPlayer = 1;

        /// <param name="port">0 takes a free port (see Port after Start).</param>
        public Server(int port, string gameMode)
        {
            Port = port;
            GameMode = gameMode;
        }

        /// <summary>The port and game mode a tfu_mod.ini gives: [server] ServerPort (else the port of ServerAddress, else 7001) and [server] GameMode.</summary>
        public static Server FromIni(string iniPath)
        {
            Dictionary<string, string> server = ReadSection(iniPath, "server");
            Dictionary<string, string> client = ReadSection(iniPath, "client");
            int port = DefaultPort;
            string text;
            if (server.TryGetValue("ServerPort", out text) && int.TryParse(text, out port)) { }
            else if (client.TryGetValue("ServerAddress", out text) && text.LastIndexOf(':') > 0 && int.TryParse(text.Substring(text.LastIndexOf(':') + 1), out port)) { }
            else { port = DefaultPort; }
            string gameMode;
            if (!server.TryGetValue("GameMode", out gameMode) || gameMode.Length == 0) { gameMode = DefaultGameMode; }
            return new Server(port, gameMode);
        }

        public int Port { get; private set; }

        public string GameMode { get; private set; }

        /// <summary>Every RPC received so far, oldest first.</summary>
        public ReceivedRpc[] ReceivedRpcs
        {
            get { lock (rpcs) { return rpcs.ToArray(); } }
        }

        /// <summary>The login data of every connection so far, oldest first.</summary>
        public object[][] Logins
        {
            get { lock (logins) { return logins.ToArray(); } }
        }

        public void Start()
        {
            listener = new TcpListener(IPAddress.Loopback, Port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            Thread thread = new Thread(AcceptLoop);
            thread.IsBackground = true;
            thread.Name = "game server";
            thread.Start();
            Console.WriteLine("Game server stand-in on 127.0.0.1:" + Port + ", game mode " + GameMode);
        }

        public void Stop()
        {
            TcpListener stopping = listener;
            listener = null;
            if (stopping != null) { stopping.Stop(); }
            Client[] open;
            lock (clients) { open = clients.ToArray(); }
            foreach (Client client in open) { client.Close(true); }
        }

        /// <summary>Sends an RPC to every connected client, for the view with that id.</summary>
        public void SendRPC(int viewID, string rpcName, params object[] args)
        {
            byte[] frame = Wire.RpcToClientFrame(viewID, rpcName, args);
            Client[] open;
            lock (clients) { open = clients.ToArray(); }
            foreach (Client client in open) { client.Write(frame); }
        }

        private void AcceptLoop()
        {
            try
            {
                while (listener != null)
                {
                    TcpClient tcp = listener.AcceptTcpClient();
                    Client client = new Client(this, tcp, Interlocked.Increment(ref nextPlayer) - 1);
                    lock (clients) { clients.Add(client); }
                    Thread thread = new Thread(client.Run);
                    thread.IsBackground = true;
                    thread.Name = "game server client " + client.player;
                    thread.Start();
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private static Dictionary<string, string> ReadSection(string path, string section)
        {
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (!File.Exists(path)) { return values; }
            string current = "";
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]")) { current = line.Substring(1, line.Length - 2).Trim(); continue; }
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) { continue; }
                int eq = line.IndexOf('=');
                if (eq <= 0 || !string.Equals(current, section, StringComparison.OrdinalIgnoreCase)) { continue; }
                values[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return values;
        }

        private sealed class Client
        {
            private readonly Server server;
            private readonly TcpClient tcp;
            private readonly object writeLock = new object();
            internal readonly int player;

            internal Client(Server server, TcpClient tcp, int player)
            {
                this.server = server;
                this.tcp = tcp;
                this.player = player;
                tcp.NoDelay = true;
            }

            internal void Run()
            {
                try
                {
                    Stream stream = tcp.GetStream();
                    Wire.Message message;
                    while (Wire.ReadFrame(stream, out message))
                    {
                        switch (message.kind)
                        {
                            case Wire.Hello:
                                lock (server.logins) { server.logins.Add(message.args); }
                                Console.WriteLine("Player " + player + " connected (" + (message.args.Length > 0 ? message.args[0] : "no login data") + ")");
                                BitStream approval = new BitStream(false);
                                approval.WriteString(server.GameMode);
                                Write(Wire.AcceptFrame(player, approval));
                                break;
                            case Wire.RpcToServer:
                                ReceivedRpc rpc = new ReceivedRpc
                                {
                                    player = player,
                                    viewID = message.viewID,
                                    name = message.rpcName,
                                    target = message.target,
                                    args = message.args,
                                    argTypes = message.argTypes,
                                };
                                lock (server.rpcs) { server.rpcs.Add(rpc); }
                                Console.WriteLine("RPC " + rpc);
                                break;
                            case Wire.Bye:
                                Close(false);
                                return;
                        }
                    }
                }
                catch (Exception)
                {
                }
                Close(false);
            }

            internal void Write(byte[] frame)
            {
                try
                {
                    lock (writeLock) { tcp.GetStream().Write(frame, 0, frame.Length); }
                }
                catch (Exception)
                {
                }
            }

            internal void Close(bool sayBye)
            {
                lock (server.clients)
                {
                    if (!server.clients.Remove(this)) { return; }
                }
                if (sayBye) { Write(Wire.ByeFrame()); }
                tcp.Close();
                Console.WriteLine("Player " + player + " disconnected");
            }
        }
    }

    public static class Program
    {
        /// <summary>GameServer [port] [path/to/tfu_mod.ini]: the port given, else the ini's; runs until Ctrl+C.</summary>
        public static int Main(string[] args)
        {
            string ini = null;
            int port = -1;
            foreach (string arg in args)
            {
                int number;
                if (int.TryParse(arg, out number)) { port = number; }
                else { ini = arg; }
            }
            Server server = ini != null ? Server.FromIni(ini) : new Server(Server.DefaultPort, Server.DefaultGameMode);
            if (port >= 0) { server = new Server(port, server.GameMode); }
            server.Start();
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate (object sender, ConsoleCancelEventArgs e) { e.Cancel = true; stop.Set(); };
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
