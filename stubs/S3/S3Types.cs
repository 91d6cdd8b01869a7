// Stand-in for SquareBeam's AWS S3 asset: its requests, responses and results (see S3API.cs).
using System;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace SquareBeam.AWS.S3
{
    public class S3Exception : Exception
    {
        public string ErrorCode { get; }
        public int StatusCode { get; }

        public S3Exception(string errorCode, string message, int statusCode) : base(message)
        {
            ErrorCode = errorCode;
            StatusCode = statusCode;
        }

        public override string ToString() => $"S3Exception {StatusCode} {ErrorCode}: {Message}";
    }

    public struct OpertationProgress
    {
        public float Progress { get; }
        public OpertationProgress(float progress) { Progress = progress; }
    }

    public abstract class S3Request
    {
        public Action<S3Response> onDone;
        public Action<OpertationProgress> onProgress;
    }

    public class ListBucketsS3Request : S3Request { }

    public class ListBucketS3Request : S3Request
    {
        public string BucketName { get; }
        public string Prefix { get; }
        public ListBucketS3Request(string bucketName, string prefix = "") { BucketName = bucketName; Prefix = prefix; }
    }

    public class UploadS3Request : S3Request
    {
        public string BucketName { get; }
        public string Key { get; }
        public UploadHandler UploadHandler { get; }
        public UploadS3Request(string bucketName, string key, UploadHandler uploadHandler)
        { BucketName = bucketName; Key = key; UploadHandler = uploadHandler; }
    }

    public class DownloadS3Request : S3Request
    {
        public string BucketName { get; }
        public string Key { get; }
        public DownloadHandler DownloadHandler { get; }
        public DownloadS3Request(string bucketName, string key, DownloadHandler downloadHandler)
        { BucketName = bucketName; Key = key; DownloadHandler = downloadHandler; }
    }

    /// <summary>Success unless Exception is set (an S3Exception for the service's errors, an Exception for local ones).</summary>
    public abstract class S3Response
    {
        public Exception Exception { get; internal set; }
        public bool Success => Exception == null;
    }

    public class UploadS3Response : S3Response { }
    public class DownloadS3Response : S3Response { }
    public class ListBucketsS3Response : S3Response { public ListBucketsResult Result { get; internal set; } }
    public class ListBucketS3Response : S3Response { public ListBucketResult Result { get; internal set; } }

    public class S3Bucket
    {
        public string Name { get; internal set; }
        public DateTime CreationDate { get; internal set; }
    }

    public class ListBucketsResult { public List<S3Bucket> Buckets { get; internal set; } }

    public class S3Object
    {
        public string Key { get; internal set; }
        public long Size { get; internal set; }
        public DateTime LastModified { get; internal set; }
    }

    public class ListBucketResult
    {
        public string Name { get; internal set; }
        public string Prefix { get; internal set; }
        public List<S3Object> Contents { get; internal set; }
    }
}
