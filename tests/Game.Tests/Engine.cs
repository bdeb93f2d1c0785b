using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using DarkTonic.MasterAudio;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>Test setup: a fresh engine over a fresh data folder, the log, and a local server.</summary>
    internal static class Engine
    {
        public static string Start()
        {
            var folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            EngineHost.DataFolder = folder;
            EngineHost.Reset();
            return folder;
        }

        /// <summary>The game's service of that type, from the scene's container.</summary>
        public static T Resolve<T>()
        {
            return ((UnityDI.Container)UnityDI.SceneObjectBinding.SceneObject.Builder).Resolve<T>();
        }

        /// <summary>Runs frames until done (at most the given number); tells whether it is done.</summary>
        public static bool RunUntil(Func<bool> done, int frames)
        {
            for (var frame = 0; frame < frames && !done(); frame++)
            {
                EngineHost.RunFrames(1);
            }
            return done();
        }

        /// <summary>The log lines from now until the next reset.</summary>
        public static List<string> CaptureLog()
        {
            var log = new List<string>();
            Application.logMessageReceived += (condition, stackTrace, type) => log.Add(condition);
            return log;
        }

        /// <summary>The sound device: a MasterAudio object with one child group per name.</summary>
        public static void Sounds(params string[] groups)
        {
            var masterAudio = new GameObject("MasterAudio").AddComponent<MasterAudio>();
            foreach (var name in groups)
            {
                new GameObject(name, typeof(MasterAudioGroup)).transform.SetParent(masterAudio.transform);
            }
        }

        /// <summary>
        /// An HTTP server on 127.0.0.1 that GAME_HOST_MAP names for the hosts; answers each path with
        /// the body given (404 for null) and records the paths asked. Stopped and unmapped on
        /// dispose.
        /// </summary>
        public sealed class LocalServer : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            public readonly List<string> Asked = new List<string>();

            public LocalServer(Dictionary<string, string> files, params string[] hosts)
                : this(path => files.TryGetValue(path, out var body) ? body : null, hosts)
            {
            }

            public LocalServer(Func<string, string> answer, params string[] hosts)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                var port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
                _listener.Start();
                Environment.SetEnvironmentVariable("GAME_HOST_MAP", string.Join(",", Array.ConvertAll(hosts, h => h + "=127.0.0.1:" + port)));
                Task.Run(() =>
                {
                    while (_listener.IsListening)
                    {
                        HttpListenerContext context;
                        try
                        {
                            context = _listener.GetContext();
                        }
                        catch (HttpListenerException)
                        {
                            return;
                        }
                        var path = context.Request.Url.AbsolutePath;
                        lock (Asked) Asked.Add(path);
                        var body = answer(path);
                        context.Response.StatusCode = body == null ? 404 : 200;
                        var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                        context.Response.Close();
                    }
                });
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);
                _listener.Close();
            }
        }
    }
}
