// Stand-in for Unity's web access: WWW (file: and http: addresses) and UnityWebRequest with its download handlers,
// over HttpClient. The request runs on the thread pool; a coroutine waits on it by yielding the operation.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient http = new();
        private readonly Task<byte[]> _download;

        public WWW(string url)
        {
            var uri = new Uri(url);
            _download = uri.IsFile ? Task.Run(() => File.ReadAllBytes(uri.LocalPath)) : http.GetByteArrayAsync(uri);
        }

        public bool isDone => _download.IsCompleted;
        public override bool keepWaiting => !isDone;

        /// <summary>Null when the load succeeded.</summary>
        public string error => _download.IsFaulted ? _download.Exception.GetBaseException().Message : null;

        public byte[] bytes => _download.Result;
        public void LoadImageIntoTexture(Texture2D texture) => texture.LoadImage(bytes);
        public void Dispose() { }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        protected byte[] data;
        public virtual string text => data == null ? null : Encoding.UTF8.GetString(data);
        internal virtual void Receive(byte[] body) => data = body;
    }

    /// <summary>Writes the body to its path, replacing an earlier file.</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string _path;
        public DownloadHandlerFile(string path) { _path = path; }

        internal override void Receive(byte[] body)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_path));
            File.WriteAllBytes(_path, body);
        }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(Task request) : base(() => request.IsCompleted) { }
    }

    public sealed class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        private static readonly HttpClient http = new();
        private string _url;

        public DownloadHandler downloadHandler { get; set; } = new();
        public Result result { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public static UnityWebRequest Get(string uri) => new() { _url = uri };

        public UnityWebRequestAsyncOperation SendWebRequest() => new(Task.Run(Send));

        async Task Send()
        {
            try
            {
                using var response = await http.GetAsync(_url);
                responseCode = (long)response.StatusCode;
                var body = await response.Content.ReadAsByteArrayAsync();
                // On an error status, the body never reaches downloadHandler in this stub, while
                // Unity's handler also receives the body of an error response.
                if (!response.IsSuccessStatusCode)
                {
                    error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                    result = Result.ProtocolError;
                    return;
                }
                downloadHandler.Receive(body);
                result = Result.Success;
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
        }

        public void Dispose() { }
    }
}
