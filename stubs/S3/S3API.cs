// Stand-in for SquareBeam's AWS S3 asset (SquareBeam.AWS.S3). The S3 service can't be had: a replacement
// bucket store in a local folder (setting INSPEC_S3_DIR, default <persistentDataPath>/s3), one sub-folder per
// bucket, each object a file under its key. The file work runs on a background task; the coroutine waits
// for it and calls onProgress/onDone on the main thread, as the asset's coroutines do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace SquareBeam.AWS.S3
{
    public class S3API : MonoBehaviour
    {
        const string PartSuffix = ".s3part";

        /// <summary>Stand-in only: the folder holding the buckets (INSPEC_S3_DIR, read on each call).</summary>
        public static string RootFolder =>
            Environment.GetEnvironmentVariable("INSPEC_S3_DIR") is string dir && dir.Length > 0
                ? dir : Path.Combine(Application.persistentDataPath, "s3");

        public string Region { get; private set; }

        /// <summary>The keys are kept but not checked: the local folder has no sign-in.</summary>
        public void Setup(string accessKey, string secretKey, string region) { Region = region; }

        public IEnumerator ListBuckets(ListBucketsS3Request request) => Run(request, () =>
        {
            var root = new DirectoryInfo(RootFolder);
            var buckets = root.Exists
                ? root.GetDirectories().OrderBy(d => d.Name, StringComparer.Ordinal)
                    .Select(d => new S3Bucket { Name = d.Name, CreationDate = d.CreationTimeUtc }).ToList()
                : new List<S3Bucket>();
            return new ListBucketsS3Response { Result = new ListBucketsResult { Buckets = buckets } };
        }, e => new ListBucketsS3Response { Exception = e });

        public IEnumerator ListBucket(ListBucketS3Request request) => Run(request, () =>
        {
            string dir = BucketFolder(request.BucketName);
            string prefix = request.Prefix ?? "";
            var contents = !Directory.Exists(dir) ? new List<S3Object>() : Directory
                .EnumerateFiles(dir, "*", SearchOption.AllDirectories)
                .Where(f => !f.EndsWith(PartSuffix, StringComparison.Ordinal))
                .Select(f => new FileInfo(f))
                .Select(f => new S3Object { Key = Path.GetRelativePath(dir, f.FullName).Replace(Path.DirectorySeparatorChar, '/'), Size = f.Length, LastModified = f.LastWriteTimeUtc })
                .Where(o => o.Key.StartsWith(prefix, StringComparison.Ordinal))
                .OrderBy(o => o.Key, StringComparer.Ordinal).ToList();
            return new ListBucketS3Response { Result = new ListBucketResult { Name = request.BucketName, Prefix = prefix, Contents = contents } };
        }, e => new ListBucketS3Response { Exception = e });

        public IEnumerator UploadObject(UploadS3Request request) => Run(request, () =>
        {
            string target = ObjectFile(request.BucketName, request.Key);
            byte[] body;
            try { body = request.UploadHandler?.GetBytes() ?? throw new ArgumentException("the request has no upload handler"); }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException)
            { throw new Exception($"Cannot read the data to upload: {e.Message}", e); }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            File.WriteAllBytes(target + PartSuffix, body);
            File.Move(target + PartSuffix, target, overwrite: true);
            return new UploadS3Response();
        }, e => new UploadS3Response { Exception = e });

        public IEnumerator DownloadObject(DownloadS3Request request) => Run(request, () =>
        {
            string source = ObjectFile(request.BucketName, request.Key);
            if (!File.Exists(source))
                throw new S3Exception("NoSuchKey", $"The specified key does not exist: {request.Key}", 404);
            if (request.DownloadHandler == null) throw new Exception("The download request has no download handler");
            string error = request.DownloadHandler.Receive(File.ReadAllBytes(source));
            if (error != null) throw new Exception($"Cannot store the downloaded object: {error}");
            return new DownloadS3Response();
        }, e => new DownloadS3Response { Exception = e });

        IEnumerator Run(S3Request request, Func<S3Response> work, Func<Exception, S3Response> failed)
        {
            var task = Task.Run(() =>
            {
                try { return work(); }
                catch (S3Exception e) { return failed(e); }
                catch (Exception e) when (e.GetType() == typeof(Exception)) { return failed(e); }
                catch (Exception e) { return failed(new Exception(e.Message, e)); }
            });
            while (!task.IsCompleted) yield return null;
            S3Response response = task.Result;
            if (response.Success) request.onProgress?.Invoke(new OpertationProgress(1f));
            request.onDone?.Invoke(response);
        }

        static string BucketFolder(string bucket)
        {
            if (string.IsNullOrEmpty(bucket) || bucket == "." || bucket == ".." || bucket.IndexOfAny(new[] { '/', '\\' }) >= 0)
                throw new S3Exception("InvalidBucketName", $"The specified bucket is not valid: '{bucket}'", 400);
            return Path.GetFullPath(Path.Combine(RootFolder, bucket));
        }

        static string ObjectFile(string bucket, string key)
        {
            string dir = BucketFolder(bucket);
            string file = string.IsNullOrEmpty(key) ? dir : Path.GetFullPath(Path.Combine(dir, key));
            // Keys ending in "/" or in the part suffix are refused here, though S3 itself accepts
            // both as object keys.
            if (!file.StartsWith(dir + Path.DirectorySeparatorChar, StringComparison.Ordinal) || key.EndsWith("/") || key.EndsWith(PartSuffix))
                throw new S3Exception("InvalidKey", $"The specified key is not valid: '{key}'", 400);
            return file;
        }
    }
}
