// Engine stand-in: Ping as a TCP connect to the address's GAME_HOST_MAP entry; unmapped addresses are offline (time -1).
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public sealed class Ping
    {
        private readonly Task<NetResult> _connect;

        public Ping(string address)
        {
            ip = address;
            var local = Net.MapHost(address);
            if (local == null)
                return;
            var parts = local.Split(':');
            _connect = Task.Run(() => Connect(parts[0], int.Parse(parts[1])));
        }

        public string ip { get; private set; }
        // Like the engine's native ping, the result is there as soon as the connect ends, between frames too.
        public bool isDone => _connect == null || _connect.IsCompleted;
        public int time => isDone && _connect != null && _connect.Result.Error == null ? (int)_connect.Result.Code : -1;

        private static NetResult Connect(string host, int port)
        {
            var watch = Stopwatch.StartNew();
            try
            {
                using (var client = new TcpClient()) client.Connect(host, port);
                return new NetResult { Code = watch.ElapsedMilliseconds };
            }
            catch (SocketException e)
            {
                return new NetResult { Error = e.Message };
            }
        }
    }
}
