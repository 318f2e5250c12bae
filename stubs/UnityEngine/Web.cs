// Stands in for the Unity engine: WWW and UnityEngine.Networking.UnityWebRequest, doing real
// HTTP with HttpClient (Engine.ServerOverride points every request at the local server).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityStandIn;

namespace UnityEngine
{
    // One request. It runs in the background; it is seen as done at the first poll in a frame
    // after the one that sent it (the poll waits for the answer), so runs are repeatable.
    internal sealed class WebCall
    {
        /// <summary>
        /// Here a request gives up after 30 seconds and reports a network error with the text
        /// "Request timeout". Unity's UnityWebRequest has no timeout unless one is set.
        /// </summary>
        static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        readonly Task<WebCall> task;
        readonly int sentFrame = Engine.Frame;
        internal long status;
        internal byte[] body = new byte[0];
        internal string error;
        internal bool networkError;

        internal WebCall(string url, string method)
        {
            task = Run(url, method);
        }

        async Task<WebCall> Run(string url, string method)
        {
            try
            {
                url = Engine.Rewrite(url);
                Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri || uri.IsFile)
                {
                    body = File.ReadAllBytes(uri.IsAbsoluteUri ? uri.LocalPath : url);
                    status = 200;
                    return this;
                }
                using (HttpResponseMessage response = await Client.SendAsync(new HttpRequestMessage(new HttpMethod(method), uri)).ConfigureAwait(false))
                {
                    status = (long)response.StatusCode;
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (status >= 400)
                    {
                        error = "HTTP/1.1 " + status + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                networkError = true;
                error = e is TaskCanceledException ? "Request timeout" : e.Message;
                body = new byte[0];
            }
            return this;
        }

        internal bool Done
        {
            get
            {
                if (Engine.Frame <= sentFrame)
                {
                    return false;
                }
                task.Wait();
                return true;
            }
        }
    }

    public sealed class WWW
    {
        readonly WebCall call;

        public WWW(string url)
        {
            call = new WebCall(url, "GET");
        }

        public bool isDone
        {
            get { return call.Done; }
        }

        public byte[] bytes
        {
            get { return call.Done && call.error == null ? call.body : new byte[0]; }
        }

        public string error
        {
            get { return call.Done ? call.error : null; }
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            texture.LoadImage(bytes);
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data;

        public string text
        {
            get { return data == null ? null : System.Text.Encoding.UTF8.GetString(data); }
        }
    }

    // What SendWebRequest returns for the coroutine to wait on.
    public sealed class UnityWebRequestAsyncOperation
    {
        /// <summary>
        /// Unity's operation derives from AsyncOperation and has isDone and progress; this one only
        /// carries a completion check for the host to poll.
        /// </summary>
        internal Func<bool> done;
    }

    public sealed class UnityWebRequest
    {
        readonly string url;
        readonly string method;
        WebCall call;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
        }

        public DownloadHandler downloadHandler { get; set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            call = new WebCall(url, method);
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            op.done = () => Done;
            return op;
        }

        // The body goes to the download handler once the answer is in.
        bool Done
        {
            get
            {
                if (call == null || !call.Done)
                {
                    return false;
                }
                if (downloadHandler != null && downloadHandler.data == null)
                {
                    downloadHandler.data = call.body;
                }
                return true;
            }
        }

        public bool isNetworkError
        {
            get { return Done && call.networkError; }
        }

        public bool isHttpError
        {
            get { return Done && !call.networkError && call.status >= 400; }
        }

        public string error
        {
            get { return Done ? call.error : null; }
        }
    }
}
