// Engine stand-in: Ping as a TCP connect to the address's GAME_HOST_MAP entry; unmapped addresses are offline (time -1).
using System.Diagnostics;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
    public sealed class Ping
    {
        public Ping(string address)
        {
            ip = address;
            var local = Net.MapHost(address);
            if (local == null)
            {
                isDone = true;
                return;
            }
            var parts = local.Split(':');
            Net.Start(Task.Run(() => Connect(parts[0], int.Parse(parts[1]))), r =>
            {
                time = r.Error == null ? (int)r.Code : -1;
                isDone = true;
            });
        }

        public string ip { get; private set; }
        public bool isDone { get; private set; }
        public int time { get; private set; } = -1;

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
