using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SquareBeam.AWS.S3;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Singleton-style helper that talks to one bucket through an S3API component it adds to its own
/// GameObject.
/// </summary>
public class AWSBucket : MonoBehaviour
{
    [SerializeField] private AWSConfig config;

    private S3API S3Client;

    public static AWSBucket instance;

    void Start()
    {
        // ZPlayerPrefs must be initialised before Setup, because the config key getters decrypt
        // through it.
        ZPlayerPrefs.Initialize(Constants.ClosedClientIdentifier, "YOUR_SALT_HERE");
        // Other scripts reach this object through instance, so calls made before Start has run
        // find it null.
        instance = this;

        S3Client = gameObject.AddComponent<S3API>();
        // The properties named encrypted return decrypted values, so Setup receives the plain
        // keys.
        S3Client.Setup(config.encryptedAccessKey, config.encryptedSecretKey, config.region);
        
      
    }

    public void Test()
    {
        StartCoroutine(ListBuckets());
    }
    
    IEnumerator ListBuckets()
    {
        var ListBucketRequest = new ListBucketsS3Request
        {
            onDone = OnDone
        };

        yield return S3Client.ListBuckets(ListBucketRequest);

        // The request's callback runs when the list call finishes and only logs the result.
        void OnDone(S3Response baseResponse)
        {
            var response = (ListBucketsS3Response)baseResponse;
            if (response.Success)
            {
                Debug.Log($"Success: List Buckets is done. Total Buckets Count is {response.Result.Buckets.Count}");

                //iterate on buckets to see existing buckets
                response.Result.Buckets.ForEach(x => { Debug.Log(x.Name); });
            }
            else
            {
                var excType = response.Exception.GetType();

                Debug.LogError($"Failure: {excType} was thrown!");

                // Exact type checks are used, so subclasses of S3Exception or Exception fall into
                // the unsupported branch.
                if (excType == typeof(S3Exception))
                {
                    Debug.LogError(((S3Exception)response.Exception).ToString());
                }
                else if (excType == typeof(Exception))
                {
                    Debug.LogException(response.Exception);
                }
                else
                {
                    Debug.LogError($"Unsupported exception type {excType}");
                }
            }
        }
    }
    
    private void OnPDFDownloaded(S3Response r)
    {
        Debug.LogError("Download completed");
    }
    
    public void DownloadPDFObject(PDFCalibrationDataObject p, Action<float> onProgressCallback, Action<bool,Exception> onDoneCallback)
    {
        StartCoroutine(OnDownloadPDFObject(p, onProgressCallback, onDoneCallback));
    }
    
    public IEnumerator OnDownloadPDFObject(PDFCalibrationDataObject pdf, Action<float> onProgressCallback, Action<bool,Exception> onDoneCallback)
    {
        // The local file mirrors the object key under the client folder, so the same cleaned path
        // serves both sides.
        string downloadPath = Util.GetPlatformPath(Constants.clientLocation + "/" + Util.s3FriendlyString(pdf.localAndS3Path));

        // DownloadHandlerFile needs the target folder to exist before it writes.
        Directory.CreateDirectory(Path.GetDirectoryName(downloadPath));

        var downloadRequest = new DownloadS3Request(config.bucketID, Util.s3FriendlyString(pdf.localAndS3Path),
            new DownloadHandlerFile(downloadPath))
        {
            onDone = OnDone,
            onProgress = OnProgress
        };

        yield return S3Client.DownloadObject(downloadRequest);

        void OnProgress(OpertationProgress progress)
        {
            Debug.Log($"Progress: {progress.Progress}");
            onProgressCallback?.Invoke(progress.Progress);
        }
        
        // Exactly one onDoneCallback call is made per finished download, with an exception only on
        // failure.
        void OnDone(S3Response baseResponse)
        {
            var response = (DownloadS3Response)baseResponse;
            if (response.Success)
            {
                Debug.Log($"Success: Downloaded File at {downloadPath}");
                onDoneCallback?.Invoke(true, null);
            }
            else
            {
                var excType = response.Exception.GetType();

                Debug.LogError($"Failure: {excType} was thrown!");


                if (excType == typeof(S3Exception))
                {
                    S3Exception exc = (S3Exception) response.Exception;
                    Debug.LogError((exc).ToString());
                    onDoneCallback?.Invoke(false, exc);
                }
                else if (excType == typeof(Exception))
                {
                    Debug.LogException(response.Exception);
                    onDoneCallback?.Invoke(false, response.Exception);
                }
                else
                {
                    Debug.LogError($"Unsupported exception type {excType}");
                    // Unknown exception types are wrapped so the caller still gets a non-null
                    // exception.
                    onDoneCallback?.Invoke(false, new Exception($"Unsupported exception type {excType}"));
                }
            }
        }
    }
    
    /// <summary>
    /// Passing a container lets a caller read the upload response after the coroutine ends.
    /// </summary>
    public IEnumerator UploadFile(string localPath, string s3Path, UploadS3ResponseContainer container = null)
    {
        s3Path = Util.s3FriendlyString(s3Path);
        
        if(container == null)
        {
            container = new UploadS3ResponseContainer();
        }
        
        bool isDone = false;
        
        // Records the response in the container and flags completion for the WaitUntil below.
        bool OnUploadCompleted(S3Response response)
        {
            container.response = response;
            HandleResponse(container, response, s3Path);
            isDone = true;
            return isDone;
        }
        
        yield return S3Client.UploadObject(new UploadS3Request(config.bucketID, s3Path,
            new UploadHandlerFile(localPath))
        {
            onDone = response => OnUploadCompleted(response)
        });
        
        // Waits for the done callback in case it fires after UploadObject itself has yielded back.
        yield return new WaitUntil(()=> isDone);
    }
    
    public void DownloadLogo(string clientName, Action<float> onProgressCallback, Action<bool, Exception, string> onDoneCallback)
    {
        // The local path keeps the raw client name while the bucket key uses the cleaned name, so
        // the two can differ.
        string logoPath = $"logos/{clientName}.png";
        string downloadPath = Path.Combine(Application.persistentDataPath, logoPath); 
        string s3Path = $"logos/{Util.s3FriendlyString(clientName)}.png";
    
        StartCoroutine(OnDownloadLogo(s3Path, downloadPath, onProgressCallback, onDoneCallback));
    }
    
public IEnumerator DownloadFileFromS3(string s3Path, string localPath, Action<bool, Exception> onDoneCallback)
{
    s3Path = Util.s3FriendlyString(s3Path);
    
    // Ensure the directory exists
    string directoryPath = Path.GetDirectoryName(localPath);
    // Path.GetDirectoryName returns an empty string for a bare file name, which would make
    // CreateDirectory throw.
    if (!Directory.Exists(directoryPath))
    {
        Directory.CreateDirectory(directoryPath);
        Debug.Log("Created directory: " + directoryPath);
    }

    var downloadRequest = new DownloadS3Request(config.bucketID, s3Path, new DownloadHandlerFile(localPath))
    {
        onDone = (S3Response response) =>
        {
            HandleDownloadResponse(response, localPath, onDoneCallback);
        },
        onProgress = progress =>
        {
            Debug.Log($"Download Progress for {s3Path}: {progress.Progress * 100}%");
        }
    };

    yield return S3Client.DownloadObject(downloadRequest);
}

    private void HandleDownloadResponse(S3Response response, string localPath, Action<bool, Exception> callback)
    {
        if (response.Success)
        {
            Debug.Log("Success: Downloaded file at " + localPath);
            // The callback is invoked without a null check, so callers must supply one.
            callback(true, null);
        }
        else
        {
            Debug.LogError("Failure: Error occurred during file download from S3.");
            callback(false, response.Exception);
        }
    }



    /// <summary>
    /// If the logo is not found, no download starts and onDoneCallback reports failure.
    /// </summary>
    private IEnumerator OnDownloadLogo(string s3Path, string localPath, Action<float> onProgressCallback, Action<bool, Exception, string> onDoneCallback)
    {
        // First, check if the logo exists on S3
        yield return StartCoroutine(CheckLogoExistsOnS3(s3Path, (exists) =>
        {
            if (exists)
            {
                var downloadRequest = new DownloadS3Request(config.bucketID, s3Path, new DownloadHandlerFile(localPath))
                {
                    onDone = (S3Response response) => HandleLogoDownloadResponse(response, localPath, onDoneCallback),
                    onProgress = progress =>
                    {
                        Debug.Log($"Download Progress for {s3Path}: {progress.Progress * 100}%");
                        onProgressCallback?.Invoke(progress.Progress);
                    }
                };

                Debug.Log("Initiating download request for S3 path: " + s3Path);
                Debug.Log("Local path for download: " + localPath);
                Debug.Log("Bucket ID: " + config.bucketID);

                try
                {
                    // The download is started as a separate coroutine, so this method returns
                    // before it completes.
                    StartCoroutine(S3Client.DownloadObject(downloadRequest));
                    Debug.Log("Download request sent to S3Client.");   
                }
                catch (Exception e)
                {
                    Debug.LogError("Error initiating download from S3: " + e.Message);
                }
                
            }
            else
            {
                onDoneCallback?.Invoke(false, new Exception("Logo not found: " + s3Path), null);
            }
        }));
    }

    private IEnumerator CheckLogoExistsOnS3(string s3Path, Action<bool> onCheckDone)
    {
        // Listing with the key as prefix can return other keys too, hence the exact match below.
        var listRequest = new ListBucketS3Request(config.bucketID, Util.s3FriendlyString(s3Path));
        listRequest.onDone = response =>
        {
            // A failed or empty listing counts as not found.
            if (response is ListBucketS3Response listResponse && listResponse.Result?.Contents != null)
            {
                bool exists = listResponse.Result.Contents.Any(content => content.Key == s3Path);
                onCheckDone?.Invoke(exists);
            }
            else
            {
                onCheckDone?.Invoke(false);
            }
        };

        yield return S3Client.ListBucket(listRequest);
    }

    private void HandleLogoDownloadResponse(S3Response response, string localPath, Action<bool, Exception, string> callback)
    {
        if (response.Success)
        {
            Debug.Log("Success: Downloaded Logo at " + localPath);
            callback(true, null, localPath);
        }
        else
        {
            Debug.LogError("Failure: Error occurred during logo download. No logo may exist");
            // Failure passes a null path, so callers should read the path only on success.
            callback(false, response.Exception, null);
        }
    }

    UploadS3Response HandleResponse(UploadS3ResponseContainer container, S3Response baseResponse, string path)
    {
        // The cast throws if the response is not an UploadS3Response.
        var response = (UploadS3Response) baseResponse;
        container.response = response;
        
        if (response.Success)
        {
            Debug.Log($"Success: File {Path.GetFileName(path)} is uploaded as {Path.GetFileName(path)} to {config.bucketID} Bucket");
        }
        else
        { 
            var excType = response.Exception.GetType();
            Debug.LogError($"Failure: {excType} was thrown!");
            
            if (excType == typeof(S3Exception))
            {
                var exc = (S3Exception) response.Exception;
                Debug.LogError(exc.ToString());
                Debug.LogError(exc.Message);
                Debug.LogError(exc.HelpLink);
                Debug.LogError(exc.InnerException);
                Debug.LogError(exc.StackTrace);
            }
            else if (excType == typeof(Exception))
            {
                Debug.LogException(response.Exception);
            }
            else
            {
                Debug.LogError($"Unsupported exception type {excType}");
            }
        }
        
        return response;
    }
}

public class UploadS3ResponseContainer
{
    public S3Response response;
}
