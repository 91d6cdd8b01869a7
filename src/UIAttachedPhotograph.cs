using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class UIAttachedPhotograph : MonoBehaviour
{
    /// <summary>
    /// Serialised photo record; localPath is always derived from s3Path, so both stay in step.
    /// </summary>
    [Serializable]
    public class PhotographData
    {
        public string s3Path;
        public string localPath { get
            {
                return Util.GetPlatformPath(Constants.clientLocation + "/" + this.s3Path);
            }
        }        
        public string photographComment;
        public int rotation;
    }

    [SerializeField] Sprite invalidImage;
    [SerializeField] Texture2D rawTexture;
    public PhotographData photoData = new PhotographData();
    [SerializeField] Image photograph;
    [SerializeField] TMP_InputField inputField;
    [SerializeField] Button rotateLeft;
    [SerializeField] Button rotateRight;

    [SerializeField] Button cancelDelete;
    [SerializeField] Button deleteQuery;
    [SerializeField] UIAttachedPhotographFileStatus fileStatus;
    Coroutine uploadCoroutine;
    Coroutine nestedUploadCoroutine;

    [SerializeField] TMP_Text photoTitle;

    public UploadS3ResponseContainer uploadStatus;

    bool deletePrimed = false;

    /// <summary>
    /// Static, so one photo's deletion notifies every photo to renumber itself.
    /// </summary>
    public static Action OnSiblingCountChanged;

    void Start()
    {
        rotateLeft.onClick.AddListener(() => Rotate(-90));
        rotateRight.onClick.AddListener(() => Rotate(90));
        inputField.onValueChanged.AddListener(UpdateComment);
        deleteQuery.onClick.AddListener(OnDeleteQueryPressed);
        cancelDelete.onClick.AddListener(OnCancelDeletePressed);
        cancelDelete.gameObject.SetActive(false);
        UpdateCount();
        OnSiblingCountChanged += UpdateCountDelayed;
    }

    void OnDestroy()
    {
        OnSiblingCountChanged -= UpdateCountDelayed;
    }

    // Update the photoTitle to reflect the current sibling index.
    void UpdateCount()
    {
        photoTitle.text = "Image " + (this.transform.GetSiblingIndex() + 1) + ".";
    }

    // Delay the update by one frame to allow Unity's layout system to refresh.
    void UpdateCountDelayed()
    {
        StartCoroutine(UpdateCountRoutine());
    }

    // Coroutine to update the photoTitle after a frame delay.
    IEnumerator UpdateCountRoutine()
    {
        // Temporarily clear the text to avoid showing an outdated count.
        photoTitle.text = "";
        // Waits until the deleted object is gone so sibling indices are current.
        yield return new WaitForEndOfFrame();
        UpdateCount();
    }

    // First press of delete: show cancel/confirm.
    void OnDeleteQueryPressed()
    {
        if (!deletePrimed)
        {
            cancelDelete.gameObject.SetActive(true);
            deleteQuery.gameObject.SetActive(true);
            deletePrimed = true;
            return;
        }
        OnDeleteConfirmed();
    }

    // Revert back to a single “delete” button.
    void OnCancelDeletePressed()
    {
        deletePrimed = false;
        cancelDelete.gameObject.SetActive(false);
        deleteQuery.gameObject.SetActive(true);
    }

    /// <summary>
    /// Stops uploads first so a running transfer does not read the file being deleted.
    /// </summary>
    void OnDeleteConfirmed()
    {

        if (uploadCoroutine != null)
        {
            StopCoroutine(uploadCoroutine);
        }

        if (nestedUploadCoroutine != null)
        {
            StopCoroutine(nestedUploadCoroutine);
        }

        // 1) Delete the local file if it exists.
        if (!string.IsNullOrEmpty(photoData.localPath) && System.IO.File.Exists(photoData.localPath))
        {
            try
            {
                System.IO.File.Delete(photoData.localPath);
                Debug.Log("Deleted copied file: " + photoData.localPath);
            }
            catch (Exception ex)
            {
                Debug.LogError("Failed to delete copied file: " + ex.Message);
            }
        }
        // 2) Refresh siblings so fields update.
        Action OnSiblingCountChanged = UIAttachedPhotograph.OnSiblingCountChanged;
        OnSiblingCountChanged();

        // 3) Destroy this GameObject in the Unity scene.
        Destroy(gameObject);
    }


    void Rotate(int rotationAmount)
    {
        // Keeps rotation in 0..359, e.g. 0 - 90 gives -90, then 270.
        photoData.rotation = (photoData.rotation + rotationAmount) % 360;

        // Normalize the rotation value so it always stays between [0, 359]
        if (photoData.rotation < 0) photoData.rotation += 360;

        // Always rotates from rawTexture by the total angle, so repeated turns do not stack
        // resampling loss.
        Texture2D rotatedTexture = RotateTextureBy90(rawTexture, photoData.rotation);

        // Convert texture to sprite and apply to the UI
        Sprite rotatedSprite = Sprite.Create(
            rotatedTexture,
            new Rect(0, 0, rotatedTexture.width, rotatedTexture.height),
            new Vector2(0.5f, 0.5f)
        );
        photograph.sprite = rotatedSprite;
    }

    void UpdateComment(string e)
    {
        photoData.photographComment = e;
    }

    Texture2D RotateTextureBy90(Texture2D texture, int angle)
    {
        // Normalize the angle to [0, 359]
        angle = angle % 360;
        if (angle < 0) angle += 360;

        // Allocate a target texture with the correct dimensions for the desired rotation
        Texture2D target;
        // Only exact multiples of 90 rotate; any other angle falls to the copy in the default
        // case.
        switch (angle)
        {
            case 90:
                // Source pixel (x, y) moves to (y, width - 1 - x); a 4x2 image becomes 2x4.
                target = new Texture2D(texture.height, texture.width); // Width and height are swapped
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        target.SetPixel(y, texture.width - x - 1, texture.GetPixel(x, y));
                    }
                }
                break;

            case 180:
                target = new Texture2D(texture.width, texture.height); // Same dimensions
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        target.SetPixel(texture.width - x - 1, texture.height - y - 1, texture.GetPixel(x, y));
                    }
                }
                break;

            case 270:
                target = new Texture2D(texture.height, texture.width); // Width and height are swapped
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        // Source pixel (x, y) moves to (height - 1 - y, x).
                        target.SetPixel(texture.height - y - 1, x, texture.GetPixel(x, y));
                    }
                }
                break;

            default:
                target = new Texture2D(texture.width, texture.height); // No rotation
                target.SetPixels(texture.GetPixels());
                break;
        }

        // Apply changes to the texture
        target.Apply();
        return target;
    }



    public void Set(AttachedFileObject file, InstrumentObject o)
    {

        Debug.Log("Attempting to fetch " + file.urlLink);
        string s3Path = file.urlLink;
        string localPath = Util.GetPlatformPath(Constants.clientLocation + "/" + s3Path);
        // The rotation is truncated to int, so it must be a whole number of degrees to rotate.
        photoData = new PhotographData
        {
            s3Path = s3Path,
            photographComment = file.comment,
            rotation = (int)file.rotation
        };
        inputField.text = file.comment;

        Debug.Log("Does local exist " + System.IO.File.Exists(localPath));
        if (System.IO.File.Exists(localPath))
        {
            // File exists locally; load and display it
            LoadAndDisplayImage(localPath);
            fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.foundLocaly);
        }
        else
        {
            // File does not exist locally; download it from S3

            Debug.Log("File not found locally. Attempting to download from S3. - " + s3Path);
            StartCoroutine(DownloadAndLoadImageFromS3(s3Path, localPath));
        }
        // Set the comment
        inputField.text = file.comment;

    }

    /// <summary>
    /// Attaches a new photo: copies it into the local client folder, displays it and uploads it
    /// under client, plant, tag and a folder named from the calibration linking ID.
    /// </summary>
    public void Set(string filePath, InstrumentObject o, string calibrationLinkingID)
    {

        // compose the s3 path
        string s3Path = o.clientIdentifier + "/" +
                        o.plantIdentifier + "/" +
                        o.tagIdentifier + "/" + "file_ "+calibrationLinkingID+"/" +
                        System.IO.Path.GetFileName(filePath);
        // The local copy uses the cleaned path, so local and cloud names match.
        s3Path = Util.s3FriendlyString(s3Path);

        // compose the local path
        string localPath = Util.GetPlatformPath(Constants.clientLocation + "/" + s3Path);

        // create the destination directory if it doesn't exist
        string directory = System.IO.Path.GetDirectoryName(localPath);
        if (System.IO.File.Exists(filePath))
        {
            Debug.Log("File already exists at the destination: " + localPath);
        }

        if (!System.IO.Directory.Exists(directory))
        {
            System.IO.Directory.CreateDirectory(directory);
        }

        // Overwrites any earlier copy with the same name.
        System.IO.File.Copy(filePath, localPath, true);
        //photo data
        try
        {

            byte[] imageData = System.IO.File.ReadAllBytes(localPath);
            rawTexture = new Texture2D(2, 2);
            if (rawTexture.LoadImage(imageData))
            {
                // Convert texture to sprite and apply to the UI
                Sprite img = Sprite.Create(
                    rawTexture,
                    new Rect(0, 0, rawTexture.width, rawTexture.height),
                    new Vector2(0.5f, 0.5f)
                );
                photograph.sprite = img;
                fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.foundLocaly);
            }
            else
            {
                Debug.LogError("Failed to load image: Unsupported format or corrupted file.");
            }

        }
        catch (Exception ex)
        {
            Debug.LogError("Exception while loading image: " + ex.Message);
            photograph.sprite = invalidImage;
        }
        //upload to server                       
        photoData.s3Path = s3Path;
        // Uploads from the original file path, not from the local copy.
        StartCoroutine(UploadImage(filePath, s3Path));
    }

    IEnumerator UploadImage(string path, string s3Location)
    {
        Debug.Log("Uploading " + path + " to " + s3Location);
        fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.uploading);

        this.uploadStatus = new UploadS3ResponseContainer();

        // The handle is stored so deletion can stop this transfer.
        this.nestedUploadCoroutine = StartCoroutine(AWSBucket.instance.UploadFile(path, s3Location, this.uploadStatus));

        yield return nestedUploadCoroutine;
       
        // Assumes the upload filled in uploadStatus.response; if it did not, this line throws.
        Debug.Log("Upload outcome completed ?" + uploadStatus.response.Success);
        
        if(uploadStatus.response.Success)
        {
            fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.inCloud);
        } else
        {
            fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.noInternetToUpload);

        }

    }

    private IEnumerator DownloadAndLoadImageFromS3(string s3Path, string localPath)
    {
        bool downloadSuccess = false;
        System.Exception downloadException = null;
        fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.downloading);
        // The callback writes to locals, so results are read only after the download coroutine
        // finishes.
        yield return StartCoroutine(AWSBucket.instance.DownloadFileFromS3(s3Path, localPath, (success, exception) =>
        {
            downloadSuccess = success;
            downloadException = exception;
        }));

        if (downloadSuccess)
        {
            Debug.Log("File downloaded successfully from S3. Loading image.");
            LoadAndDisplayImage(localPath);
        }
        else
        {
            Debug.LogError("Failed to download file from S3: " + (downloadException != null ? downloadException.Message : "Unknown error"));

            photograph.sprite = invalidImage;

            fileStatus.Set(UIAttachedPhotographFileStatus.StatusType.noInternetToDownload);
        }
    }

    private void LoadAndDisplayImage(string fullPath)
    {
        Debug.Log("Csllinh load and disply " + fullPath);
        try
        {
            byte[] imageData = System.IO.File.ReadAllBytes(fullPath);
            rawTexture = new Texture2D(2, 2);
            if (rawTexture.LoadImage(imageData))
            {
                // Applies the saved rotation so reloaded photos look as they were left.
                Texture2D rotatedTexture = RotateTextureBy90(rawTexture, this.photoData.rotation);

                // Convert texture to sprite and apply to the UI
                Sprite img = Sprite.Create(
                    rotatedTexture,
                    new Rect(0, 0, rotatedTexture.width, rotatedTexture.height),
                    new Vector2(0.5f, 0.5f)
                );
                photograph.sprite = img;
            }
            else
            {
                Debug.LogError("Failed to load image: Unsupported format or corrupted file.");
                photograph.sprite = invalidImage;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception while loading image: " + ex.Message);
            photograph.sprite = invalidImage;
        }
    }
}
