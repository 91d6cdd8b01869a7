using System;
using System.Collections;
using UnityEngine;

public class AWSFileUploader : MonoBehaviour
{
    
    #region S3 File Uploader Coroutines

    /// <summary>
    /// Runs an upload and reports success or failure; it needs AWSBucket.instance to be set
    /// already.
    /// </summary>
    public static IEnumerator UploadFileCoroutine(string localFilePosition, string s3Location, Action onSuccess, Action onFailure)
    {
        var container = new UploadS3ResponseContainer();
        yield return CoroutineHelper.StartStaticCoroutine(AWSBucket.instance.UploadFile(localFilePosition, s3Location, container)); 
        // container.response is set by the upload callback before the wait ends, so it is non-null
        // here.
        if (container.response.Success)
        {
            // Both actions are invoked without null checks.
            onSuccess.Invoke();
        }
        else
        {
            onFailure.Invoke();
        }
    }

    #endregion
   
}
