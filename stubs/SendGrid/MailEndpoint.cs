// Stand-in for SendGrid's mail service (api.sendgrid.com can't be had): a small HTTP endpoint on 127.0.0.1
// that takes POST /v3/mail/send, keeps each message body (the JSON the SendGrid client sends) as a file in an
// outbox folder and answers 202 Accepted, as the service does. Point the client at Url (INSPEC_MAIL_HOST).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

public sealed class MailEndpoint
{
    private readonly HttpListener listener;
    private readonly string outboxDir;
    private int count;

    /// <summary>Base URL, e.g. "http://127.0.0.1:5123" (what SendGridClient takes as its host).</summary>
    public string Url { get; }

    public string OutboxDir => outboxDir;

    private MailEndpoint(HttpListener listener, string url, string outboxDir)
    {
        this.listener = listener;
        this.outboxDir = outboxDir;
        Url = url;
    }

    /// <summary>Starts listening on 127.0.0.1 (port 0: a free port) and keeps messages in outboxDir.</summary>
    public static MailEndpoint Start(string outboxDir, int port = 0)
    {
        Directory.CreateDirectory(outboxDir);
        for (int attempt = 0; ; attempt++)
        {
            int p = port != 0 ? port : FreePort();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{p}/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException) when (port == 0 && attempt < 5)
            {
                continue; // the free port was taken in between: try another
            }
            var endpoint = new MailEndpoint(listener, $"http://127.0.0.1:{p}", outboxDir);
            Task.Run(endpoint.Serve);
            return endpoint;
        }
    }

    public void Stop()
    {
        try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
    }

    private static int FreePort()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        return port;
    }

    private async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await listener.GetContextAsync(); }
            catch (Exception) { return; } // stopped
            try { Handle(context); }
            catch (Exception e) { Console.Error.WriteLine("MailEndpoint: " + e.Message); }
            finally { try { context.Response.Close(); } catch (Exception) { } }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        HttpListenerResponse response = context.Response;
        if (request.HttpMethod != "POST" || request.Url.AbsolutePath.TrimEnd('/') != "/v3/mail/send")
        {
            Answer(response, 404, "{\"errors\":[{\"message\":\"not found\"}]}");
            return;
        }
        string auth = request.Headers["Authorization"];
        if (string.IsNullOrEmpty(auth) || !auth.StartsWith("Bearer ", StringComparison.Ordinal) || auth.Length <= 7)
        {
            Answer(response, 401, "{\"errors\":[{\"message\":\"The provided authorization grant is invalid, expired, or revoked\",\"field\":null,\"help\":null}]}");
            return;
        }
        string body;
        using (var reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
            body = reader.ReadToEnd();
        int n = Interlocked.Increment(ref count);
        string file = Path.Combine(outboxDir, $"mail-{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}-{n:D4}.json");
        File.WriteAllText(file + ".part", body, new UTF8Encoding(false));
        File.Move(file + ".part", file); // whole, so a reader never sees it half written
        Answer(response, 202, "");
    }

    private static void Answer(HttpListenerResponse response, int status, string body)
    {
        response.StatusCode = status;
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        if (bytes.Length > 0) response.ContentType = "application/json";
        response.ContentLength64 = bytes.Length;
        if (bytes.Length > 0) response.OutputStream.Write(bytes, 0, bytes.Length);
    }
}
