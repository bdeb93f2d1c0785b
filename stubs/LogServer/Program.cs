// Replacement for NetLogger's log server: on localhost (port 9000, or the first argument) it answers each
// client's greeting (eight strings) with "ready", then prints each log line the client sends.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace LogServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 9000);
            listener.Start();
            Console.WriteLine("log server on " + listener.LocalEndpoint);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                Task.Run(() => Serve(client));
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new BinaryReader(client.GetStream());
                try
                {
                    var hello = Enumerable.Range(0, 8).Select(i => reader.ReadString()).ToArray();
                    Console.WriteLine("client: " + string.Join(", ", hello.Skip(1).Take(5)));
                    new BinaryWriter(client.GetStream()).Write("ready");
                    while (true)
                    {
                        Console.WriteLine(reader.ReadString().TrimEnd());
                    }
                }
                catch (IOException)
                {
                    Console.WriteLine("client left");
                }
            }
        }
    }
}
