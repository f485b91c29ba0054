// Stand-in for Unity's UnityWebRequest, UnityWebRequestAsyncOperation and DownloadHandler: real HTTP through WebHost's HttpClient.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] data { get; set; } = Array.Empty<byte>();

        // The body as UTF-8 text; empty before the end and after a network error.
        public string text => data.Length == 0 ? string.Empty : Encoding.UTF8.GetString(data);
    }

    // Done when its request is done (UnityWebRequest.Finish sets it).
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation()
        {
        }
    }

    // The HTTP call runs on a pool thread; its results are written before the volatile done flag, so
    // the frame loop sees them complete once isDone reads true. Failures become error strings.
    public class UnityWebRequest : IDisposable
    {
        private const int NotSent = 0, Running = 1, Done = 2;

        private readonly string m_Method;
        private readonly HttpContent m_Body;
        private readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        private UnityWebRequestAsyncOperation m_Operation;
        private int m_State = NotSent;
        private volatile bool m_IsDone;
        private long m_DownloadedBytes;
        private long m_ContentLength = -1;
        private string m_Error;
        private bool m_IsNetworkError;

        private UnityWebRequest(string url, string method, HttpContent body)
        {
            Url = url;
            m_Method = method;
            m_Body = body;
            downloadHandler = new DownloadHandler();
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);

        public static UnityWebRequest Post(string uri, WWWForm formData) => new UnityWebRequest(uri, "POST", formData.CreateContent());

        internal string Url { get; }

        internal long ResponseCode { get; private set; }

        internal string ReasonPhrase { get; private set; }

        internal long DownloadedBytes => Interlocked.Read(ref m_DownloadedBytes);

        internal long ContentLength => Interlocked.Read(ref m_ContentLength);

        public DownloadHandler downloadHandler { get; }

        public bool isDone => m_IsDone;

        public bool isNetworkError => m_IsDone && m_IsNetworkError;

        public bool isHttpError => m_IsDone && ResponseCode >= 400;

        public string error => m_IsDone ? m_Error : null;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (m_Operation != null)
                throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");

            m_Operation = new UnityWebRequestAsyncOperation();
            m_State = Running;
            _ = RunAsync(m_Cancel.Token);
            return m_Operation;
        }

        // Ends a running request at once with the error "Request aborted".
        public void Abort()
        {
            if (Finish(0, null, null, "Request aborted", true))
                m_Cancel.Cancel();
        }

        public void Dispose()
        {
            Abort();
        }

        private async Task RunAsync(CancellationToken token)
        {
            try
            {
                using (var request = new HttpRequestMessage(new HttpMethod(m_Method), WebHost.RewriteUrl(Url)) { Content = m_Body })
                using (HttpResponseMessage response = await WebHost.Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, token).ConfigureAwait(false))
                {
                    Interlocked.Exchange(ref m_ContentLength, response.Content.Headers.ContentLength ?? -1);
                    var body = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(token).ConfigureAwait(false))
                    {
                        var chunk = new byte[81920];
                        int read;
                        while ((read = await stream.ReadAsync(chunk, 0, chunk.Length, token).ConfigureAwait(false)) > 0)
                        {
                            body.Write(chunk, 0, read);
                            Interlocked.Add(ref m_DownloadedBytes, read);
                        }
                    }

                    long code = (long)response.StatusCode;
                    string error = code >= 400 ? "HTTP/1.1 " + code + " " + response.ReasonPhrase : null;
                    Finish(code, response.ReasonPhrase, body.ToArray(), error, false);
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
                // Aborted: Abort has already finished the request.
            }
            catch (Exception e)
            {
                Finish(0, null, null, Describe(e), true);
            }
        }

        private static string Describe(Exception e)
        {
            if (e is OperationCanceledException)
                return "Request timeout";
            if (e.InnerException is SocketException socket)
                return socket.SocketErrorCode == SocketError.HostNotFound ? "Cannot resolve destination host" : "Cannot connect to destination host";
            return e.Message;
        }

        // The first of the HTTP call and Abort to get here sets the results; the other is ignored.
        private bool Finish(long code, string reason, byte[] data, string error, bool networkError)
        {
            if (Interlocked.CompareExchange(ref m_State, Done, Running) != Running)
                return false;

            ResponseCode = code;
            ReasonPhrase = reason;
            downloadHandler.data = data ?? Array.Empty<byte>();
            m_Error = error;
            m_IsNetworkError = networkError;
            m_IsDone = true;
            m_Operation.SetDone();
            return true;
        }
    }
}
