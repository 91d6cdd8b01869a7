using MongoDB.Bson;
using MongoDB.Bson.Serialization.Attributes;
using Realms;
using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Realm-stored attachment record that converts to and from AttachedFileEntity and loads its image
/// locally or from S3.
/// </summary>
[RealmTracked(false)]
public class AttachedFileObject : RealmObject, ITracked, IEntityMapper<AttachedFileEntity>
{
    public class TextureHolder
    {
        public Texture2D texture;
    }

    [PrimaryKey][MapTo("_id")]
    public ObjectId ID { get; set; } = ObjectId.GenerateNewId();
    /// <summary>
    /// The setter ignores assignments; the tracked id always reflects the primary key.
    /// </summary>
    string ITracked.id { get => ID.ToString(); set { } }

    [MapTo("urlLink")]
    public string urlLink { get; set; }

    [MapTo("itemRotation")]
    public float rotation { get; set; } = 0;

    [MapTo("photoComment")]
    public string comment { get; set; }


    [MapTo("originator")]
    public string orginator { get; set; }

    [MapTo("isSynced")]
    public bool isSynced { get; set; } = false;

    /// <summary>
    /// Defaults to MinValue so an unset record reads as the earliest possible time.
    /// </summary>
    [MapTo("lastModifiedOffset")]
    public DateTimeOffset lastModifiedOffset { get; set; } = DateTimeOffset.MinValue;


    /// <summary>
    /// Not persisted; reads and writes go through lastModifiedOffset in UTC. A local DateTime is
    /// converted to UTC first.
    /// </summary>
    [Ignored]
    public DateTime lastModified
    {
        get => lastModifiedOffset.UtcDateTime;
        set => lastModifiedOffset = new DateTimeOffset(value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value, TimeSpan.Zero);
    }


    public AttachedFileObject() { }

    public AttachedFileObject(AttachedFileEntity remoteEntity) : this() => MapFromEntity(remoteEntity);

    public void MapFromEntity(AttachedFileEntity remoteEntity)
    {
        if (remoteEntity == null) return;
        var realm = InspecRealm.instance.CurrentRealm;
        // An unparseable remote id keeps the freshly generated ObjectId instead of failing.
        if (ObjectId.TryParse(remoteEntity.id, out var id))
        {
            this.ID = id;
        }
        this.urlLink = remoteEntity.urlLink;
        this.rotation = remoteEntity.rotation;
        this.comment = remoteEntity.comment;
        this.orginator = remoteEntity.orginator;
        this.lastModified = remoteEntity.lastModified;


    }

    public AttachedFileEntity ToEntity()
    {
        return new AttachedFileEntity
        {
            id = this.ID.ToString(),
            urlLink = this.urlLink,
            rotation = this.rotation,
            comment = this.comment,
            orginator = this.orginator,
            lastModified = this.lastModified
        };
    }

    /// <summary>
    /// Coroutine; the result lands in textureHolder because an iterator cannot return a value. Null
    /// texture means failure.
    /// </summary>
    public IEnumerator GetTexture(TextureHolder textureHolder)
    {
        // The local copy sits at the same relative path as the S3 key, so a download is reused on
        // later calls.
        string fullPath = Util.GetPlatformPath(Constants.clientLocation + "/" + this.urlLink);

        if (File.Exists(fullPath))
        {
            LoadTextureFromFile(fullPath, textureHolder);
        }
        else
        {
            bool downloadSuccess = false;
            Exception downloadException = null;

            // Waits for the download to complete; the callback captures the outcome for the check
            // below.
            yield return AWSBucket.instance.DownloadFileFromS3(urlLink, fullPath, (success, exception) =>
            {
                downloadSuccess = success;
                downloadException = exception;
            });

            if (downloadSuccess)
            {
                LoadTextureFromFile(fullPath, textureHolder);
            }
            else
            {
                Debug.LogError("Failed to download file from S3: " + (downloadException != null ? downloadException.Message : "Unknown error"));
                textureHolder.texture = null;
            }
        }
    }

    /// <summary>
    /// Any read or decode failure leaves the holder null rather than throwing into the coroutine.
    /// </summary>
    private void LoadTextureFromFile(string path, TextureHolder textureHolder)
    {
        try
        {
            byte[] fileData = File.ReadAllBytes(path);

            // Initial size is a placeholder; LoadImage resizes the texture to the image.
            Texture2D texture = new Texture2D(2, 2);
            if (texture.LoadImage(fileData))
            {
                // Rotation is truncated to int, so only whole multiples of 90 rotate; other angles
                // fall to the unrotated copy.
                Texture2D rotated = RotateTextureBy90(texture, (int)this.rotation);
                UnityEngine.Object.Destroy(texture);
                textureHolder.texture = rotated;
            }
            else
            {
                Debug.LogError("Failed to load image: Unsupported format or corrupted file.");
                textureHolder.texture = null;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Exception while loading image: " + ex.Message);
            textureHolder.texture = null;
        }
    }
    private Texture2D RotateTextureBy90(Texture2D texture, int angle)
    {
        // Normalises into 0..359, e.g. -90 becomes 270 and 450 becomes 90.
        angle = angle % 360;
        if (angle < 0) angle += 360;

        Texture2D newTexture;

        switch (angle)
        {
            case 90:
                // Width and height swap for quarter turns.
                newTexture = new Texture2D(texture.height, texture.width);
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        newTexture.SetPixel(y, texture.width - x - 1, texture.GetPixel(x, y));
                    }
                }
                break;
            case 180:
                newTexture = new Texture2D(texture.width, texture.height);
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        newTexture.SetPixel(texture.width - x - 1, texture.height - y - 1, texture.GetPixel(x, y));
                    }
                }
                break;
            case 270:
                newTexture = new Texture2D(texture.height, texture.width);
                for (int x = 0; x < texture.width; x++)
                {
                    for (int y = 0; y < texture.height; y++)
                    {
                        newTexture.SetPixel(texture.height - y - 1, x, texture.GetPixel(x, y));
                    }
                }
                break;
            // Any angle not exactly 90, 180 or 270 produces an unrotated copy.
            default:
                newTexture = new Texture2D(texture.width, texture.height);
                newTexture.SetPixels(texture.GetPixels());
                break;
        }

        // Pixel writes are only uploaded to the GPU after Apply.
        newTexture.Apply();
        return newTexture;
    }
}
