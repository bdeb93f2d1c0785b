using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Test setup: a fresh engine over a fresh data folder, and the inspector's part (serialized fields).</summary>
    internal static class Engine
    {
        public static string Start()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.DataFolder = folder;
            EngineHost.Reset();
            return folder;
        }

        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);

        /// <summary>A local HTTP server answering the given paths (404 otherwise); GAME_HOST_MAP points the names at it.</summary>
        public static HttpListener Serve(Dictionary<string, string> files, params string[] hosts)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint) probe.LocalEndpoint).Port;
            probe.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            Task.Run(async () =>
            {
                while (server.IsListening)
                {
                    var context = await server.GetContextAsync();
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out var text))
                    {
                        var bytes = Encoding.UTF8.GetBytes(text);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    context.Response.Close();
                }
            });
            Environment.SetEnvironmentVariable("GAME_HOST_MAP", string.Join(",", hosts.Select(h => h + "=127.0.0.1:" + port)));
            return server;
        }
    }
}
