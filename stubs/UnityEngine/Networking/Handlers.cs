// Stand-in for UnityEngine.Networking's download and upload handlers (the Unity engine can't be had here):
// DownloadHandlerBuffer, DownloadHandlerFile, DownloadHandlerTexture, UnityWebRequestTexture, UploadHandlerFile.
// The S3 replacement hands bodies to them through the internal Receive / GetBytes.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public abstract class DownloadHandler : IDisposable
    {
        protected byte[] received;

        public virtual byte[] data => received;
        public virtual string text => received == null ? null : Encoding.UTF8.GetString(received);

        /// <summary>Takes the response body (on any thread); gives an error text, or null when it took it.</summary>
        internal string Receive(byte[] body)
        {
            try { return Process(body); }
            catch (Exception e) { return e.Message; }
        }

        protected virtual string Process(byte[] body) { received = body; return null; }

        public virtual void Dispose() { }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    /// <summary>Writes the body to a file (the folder must exist, as in Unity).</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string path;

        public DownloadHandlerFile(string path) { this.path = path; }

        public override byte[] data => throw new NotSupportedException("DownloadHandlerFile keeps no data in memory");
        public override string text => throw new NotSupportedException("DownloadHandlerFile keeps no data in memory");

        protected override string Process(byte[] body)
        {
            File.WriteAllBytes(path, body);
            return null;
        }
    }

    /// <summary>Decodes the body (PNG or JPEG) into a Texture2D.</summary>
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D decoded;

        public Texture2D texture => decoded;

        protected override string Process(byte[] body)
        {
            received = body;
            var tex = new Texture2D(2, 2);
            if (!tex.LoadImage(body)) return "Failed to decode the downloaded data as an image";
            decoded = tex;
            return null;
        }

        public static Texture2D GetContent(UnityWebRequest www) =>
            (www.downloadHandler as DownloadHandlerTexture)?.texture
            ?? throw new InvalidOperationException("GetContent: the request has no DownloadHandlerTexture or it has no image");
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture());
        public static UnityWebRequest GetTexture(Uri uri) => GetTexture(uri.AbsoluteUri);
    }

    public abstract class UploadHandler : IDisposable
    {
        internal abstract byte[] GetBytes();
        public virtual void Dispose() { }
    }

    /// <summary>Sends a file's bytes as the body.</summary>
    public sealed class UploadHandlerFile : UploadHandler
    {
        readonly string path;

        public UploadHandlerFile(string filePath) { path = filePath; }

        internal override byte[] GetBytes() => File.ReadAllBytes(path);
    }
}
