// Engine stand-in: the network. Only hosts mapped by GAME_HOST_MAP ("name=127.0.0.1:port,...") are
// reached, rewritten to the local address; file:// URLs read local files; anything else fails as
// offline. Fetches run on a background task; the player loop hands their results to the main
// thread at the start of the next frame (waiting for them there, so runs are repeatable).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    internal sealed class NetResult
    {
        public byte[] Bytes;
        public string Error;
        public long Code;
    }

    internal static class Net
    {
        internal const string Offline = "Cannot resolve destination host";

        private static readonly HttpClient Client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(10) };
        private static List<(Task<NetResult> task, Action<NetResult> done)> _pending = new List<(Task<NetResult>, Action<NetResult>)>();

        /// <summary>"127.0.0.1:port" for a mapped host or address, else null (a mapping to any other address is ignored; redirects are not followed).</summary>
        internal static string MapHost(string host)
        {
            var map = Environment.GetEnvironmentVariable("GAME_HOST_MAP") ?? "";
            foreach (var entry in map.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split('=');
                if (parts.Length == 2 && string.Equals(parts[0].Trim(), host, StringComparison.OrdinalIgnoreCase) && parts[1].Trim().StartsWith("127.0.0.1:"))
                    return parts[1].Trim();
            }
            return null;
        }

        /// <summary>Starts the request; done runs on the main thread at the next frame start.</summary>
        internal static void Fetch(string method, string url, byte[] body, Dictionary<string, string> headers, Action<NetResult> done)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) { Start(Failed(), done); return; }
            if (uri.IsFile) { Start(Task.Run(() => ReadFile(uri.LocalPath)), done); return; }
            var local = MapHost(uri.Host);
            if (local == null) { Start(Failed(), done); return; }
            var request = new HttpRequestMessage(new HttpMethod(method), "http://" + local + uri.PathAndQuery);
            if (body != null) request.Content = new ByteArrayContent(body);
            foreach (var h in headers ?? new Dictionary<string, string>())
            {
                if (h.Key.Equals("Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                    request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            Start(Send(request), done);
        }

        /// <summary>The answer for a host that is not reachable.</summary>
        internal static Task<NetResult> Failed()
        {
            return Task.FromResult(new NetResult { Error = Offline });
        }

        internal static void Start(Task<NetResult> task, Action<NetResult> done)
        {
            _pending.Add((task, done));
        }

        private static async Task<NetResult> Send(HttpRequestMessage request)
        {
            try
            {
                using (var response = await Client.SendAsync(request).ConfigureAwait(false))
                {
                    var bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    var code = (long)response.StatusCode;
                    return new NetResult
                    {
                        Bytes = bytes,
                        Code = code,
                        Error = response.IsSuccessStatusCode ? null : code + " " + response.ReasonPhrase
                    };
                }
            }
            catch (Exception e)
            {
                return new NetResult { Error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host" };
            }
        }

        private static NetResult ReadFile(string path)
        {
            return File.Exists(path)
                ? new NetResult { Bytes = File.ReadAllBytes(path), Code = 200 }
                : new NetResult { Error = "Couldn't open file " + path };
        }

        /// <summary>Frame start: hands every started fetch its result.</summary>
        internal static void Pump()
        {
            var pending = _pending;
            _pending = new List<(Task<NetResult>, Action<NetResult>)>();
            foreach (var (task, done) in pending) done(task.Result);
        }

        internal static void Reset()
        {
            _pending = new List<(Task<NetResult>, Action<NetResult>)>();
        }
    }
}
