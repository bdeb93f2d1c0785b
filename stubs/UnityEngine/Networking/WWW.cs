// Engine stand-in: WWW fetching through the host-mapped network (see Net); a yield instruction until done.
using System.Collections.Generic;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        private byte[] _bytes;
        private Texture2D _texture;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Net.Fetch(postData == null ? "GET" : "POST", url, postData, headers, r =>
            {
                _bytes = r.Bytes;
                error = r.Error;
                isDone = true;
            });
        }

        public string url { get; private set; }
        public bool isDone { get; private set; }
        public string error { get; private set; }
        public byte[] bytes { get { return _bytes ?? new byte[0]; } }
        public string text { get { return _bytes == null ? "" : Encoding.UTF8.GetString(_bytes); } }
        /// <summary>A blank placeholder texture: no image is decoded.</summary>
        public Texture2D texture { get { return _texture ?? (_texture = new Texture2D(2, 2)); } }
        public override bool keepWaiting { get { return !isDone; } }

        /// <summary>
        /// Does nothing here, while Unity aborts the download; this fetch still finishes and fills
        /// the object at a later frame start.
        /// </summary>
        public void Dispose() { }
    }
}
