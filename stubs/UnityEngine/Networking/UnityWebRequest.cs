// Stand-in for UnityEngine.Networking's UnityWebRequest (the Unity engine can't be had here): real HTTP
// through System.Net.Http on a background task, and file:// reads from disk. Either way the result is
// handed to the main thread and published at the start of a frame (isDone flips there, as in Unity);
// a file:// request is read when sent, so it is done at the next frame.
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient http = new HttpClient();

        UnityWebRequestAsyncOperation operation;
        bool disposed;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());

        public string url { get; }
        public string method { get; }
        public DownloadHandler downloadHandler { get; }

        public bool isDone { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; create a new one");
            operation = new UnityWebRequestAsyncOperation(this);
            var main = EngineLoop.Context;
            if (Uri.TryCreate(url, UriKind.Absolute, out Uri target) && target.IsFile)
            {
                var outcome = ReadFile(target.LocalPath);
                main.Post(_ => Finish(outcome), null);
            }
            else
            {
                Task.Run(() => Fetch(target)).ContinueWith(t =>
                {
                    var outcome = t.IsFaulted ? new Outcome(Result.ConnectionError, t.Exception.GetBaseException().Message, 0) : t.Result;
                    main.Post(_ => Finish(outcome), null);
                });
            }
            return operation;
        }

        sealed record Outcome(Result result, string error, long code);

        Outcome ReadFile(string path)
        {
            if (!File.Exists(path)) return new Outcome(Result.ConnectionError, "Cannot connect to destination host", 0);
            return Deliver(File.ReadAllBytes(path), new Outcome(Result.Success, null, 200));
        }

        async Task<Outcome> Fetch(Uri target)
        {
            if (target == null) return new Outcome(Result.ConnectionError, "Cannot resolve destination host", 0);
            using var message = new HttpRequestMessage(new HttpMethod(method), target);
            HttpResponseMessage response;
            try { response = await http.SendAsync(message); }
            catch (HttpRequestException e) { return new Outcome(Result.ConnectionError, "Cannot connect to destination host: " + e.Message, 0); }
            catch (TaskCanceledException) { return new Outcome(Result.ConnectionError, "Request timeout", 0); }
            using (response)
            {
                long code = (long)response.StatusCode;
                byte[] body = await response.Content.ReadAsByteArrayAsync();
                return Deliver(body, code >= 400
                    ? new Outcome(Result.ProtocolError, $"HTTP/1.1 {code} {response.ReasonPhrase}", code)
                    : new Outcome(Result.Success, null, code));
            }
        }

        // Hands the body to the download handler; a handler that can't take it makes a data processing error.
        Outcome Deliver(byte[] body, Outcome outcome)
        {
            string failure = downloadHandler?.Receive(body);
            return failure != null && outcome.result == Result.Success ? outcome with { result = Result.DataProcessingError, error = failure } : outcome;
        }

        // Main thread: publish the outcome and finish the operation.
        void Finish(Outcome o)
        {
            (result, error, responseCode) = (o.result, o.error, o.code);
            isDone = true;
            operation.SetDone();
        }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            downloadHandler?.Dispose();
        }
    }

    /// <summary>What SendWebRequest returns: yield it in a coroutine to wait for the request.</summary>
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { webRequest = request; }
        public UnityWebRequest webRequest { get; }
    }
}
