// Stand-in for the game's server: a loopback TCP server that answers each frame with the same frame.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace GameServer
{
    /// <summary>Frames as SocketClient's: a 4-byte big-endian length of what follows, a 2-byte big-endian code, the body.</summary>
    public class Server
    {
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();
        readonly ConcurrentDictionary<short, int> received = new ConcurrentDictionary<short, int>();

        /// <summary>Port 0 takes a free one; Port tells which after Start.</summary>
        public Server(int port = 0) { listener = new TcpListener(IPAddress.Loopback, port); }

        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        /// <summary>How many frames of this code have come in, from every client.</summary>
        public int Count(short code)
        {
            int n;
            received.TryGetValue(code, out n);
            return n;
        }

        public void Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            lock (clients) foreach (TcpClient c in clients) c.Close();
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient c = listener.AcceptTcpClient();
                    lock (clients) clients.Add(c);
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { } // the listener was stopped
        }

        void Serve(TcpClient c)
        {
            try
            {
                NetworkStream stream = c.GetStream();
                BinaryReader reader = new BinaryReader(stream);
                while (true)
                {
                    byte[] head = reader.ReadBytes(4);
                    if (head.Length < 4) break;
                    byte[] rest = reader.ReadBytes(head[0] << 24 | head[1] << 16 | head[2] << 8 | head[3]);
                    received.AddOrUpdate((short)(rest[0] << 8 | rest[1]), 1, (code, n) => n + 1);
                    byte[] frame = new byte[4 + rest.Length];
                    head.CopyTo(frame, 0);
                    rest.CopyTo(frame, 4);
                    stream.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception) { } // the client went away, or the server stopped
            lock (clients) clients.Remove(c);
            c.Close();
        }
    }
}
