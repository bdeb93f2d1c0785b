// Engine stand-in: UnityWebRequest fetching through the host-mapped network (see Net).
namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public string url { get; set; }
        public string method { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }

        /// <summary>Starts the request; the operation is done at the frame that hands over the result.</summary>
        public AsyncOperation Send()
        {
            Net.Fetch(method, url, null, null, r =>
            {
                error = r.Error;
                responseCode = r.Code;
                isDone = true;
            });
            return new AsyncOperation(null);
        }
    }
}
