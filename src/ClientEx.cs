using System.IO;
using UnityEngine;
using UnityEngine.Networking;



public static class ClientEx
{
    public enum EntityType
    {
        site,
        plant,
        asset
    }

    /// <summary>
    /// Loads the "ClientDecal" resource on every call.
    /// </summary>
    public static ClientDisplayResource.ClientDisplayInfomation GetWorkgroupInfomation(this UserGroup user)
    {
        bool foundClient;
        return Resources.Load<ClientDisplayResource>("ClientDecal").GetClientInfomation(user.identifier, out foundClient);
    }

    public static ClientDisplayResource.ClientDisplayInfomation GetClientInfomation(this string clientName)
    {
        var resource = Resources.Load<ClientDisplayResource>("ClientDecal");
        var foundClient = false;
        var clientInfomation = resource.GetClientInfomation(clientName, out foundClient);



        // Only clients without a built-in entry fall back to a cached or downloaded logo.
        if (!foundClient)
        {
            string localPath = GetLocalLogoPath(clientName);
            string directoryPath = Path.GetDirectoryName(localPath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
            bool needsDownload = false;

            // A version mismatch forces a download even when a cached file loads.
            if (!InspecRealm.instance.CompareLogoVersions(clientName))
            {
                needsDownload = true;
            }

            // An empty file is treated as missing, since loading it would not give a usable logo.
            if (File.Exists(localPath) && new FileInfo(localPath).Length > 0) // Check if file exists and is not empty
            {
                Sprite logoSprite = LoadSpriteFromFile(localPath);
                if (logoSprite != null) // Check if sprite is valid
                {
                    Debug.Log("File loaded successfully");
                    clientInfomation.companyLogo = logoSprite;
                }
                else
                {
                    Debug.LogError($"Invalid sprite file at {localPath}. Initiating re-download.");
                    needsDownload = true; // Flag for re-download if sprite is invalid
                }
            }
            else
            {
                needsDownload = true; // Flag for re-download if file is non-existent or empty
            }

            if (needsDownload)
            {
                // The download is asynchronous, so the caller may first get an entry without a
                // logo, which is filled in later.
                InitiateLogoDownload(clientName, clientInfomation);
            }
        }

        return clientInfomation;
    }

    private static void InitiateLogoDownload(string clientName, ClientDisplayResource.ClientDisplayInfomation infomation)
    {
        AWSBucket.instance.DownloadLogo(clientName, progress =>
        {
        }, (success, exception, path) =>
        {
            if (success)
            {
                if (infomation != null)
                {
                    // Writes into the same entry object returned to the caller, so it picks up the
                    // logo once loaded.
                    infomation.companyLogo = LoadSpriteFromFile(path);
                }
                Debug.Log($"Logo downloaded and loaded for: {clientName}");
                // Lets the database record the downloaded version so the next comparison matches.
                InspecRealm.instance.OnLogoUpdated(clientName);
            }
            else
            {
                Debug.LogError($"Failed to download logo for {clientName}: {exception.Message}");
            }
        });
    }


    private static Sprite LoadSpriteFromFile(string filePath)
    {
        // The 2x2 size is only a placeholder; LoadImage resizes the texture to the image.
        Texture2D texture = new Texture2D(2, 2);
        byte[] fileData = File.ReadAllBytes(filePath);
        texture.LoadImage(fileData); // This will create the texture from the file data
        // Pivot at the centre; the rect covers the whole decoded texture.
        return Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
    }

    public static string GetLocalLogoPath(string clientName)
    {
        // Logos are cached under persistent data as "logos/<clientName>.png".
        return Path.Combine(Application.persistentDataPath, $"logos/{clientName}.png");
    }

    /// <summary>
    /// Returns -1 when no version has been stored for this client.
    /// </summary>
    public static int GetLocalLogoVersion(string clientName)
    {
        // Get the logo version from PlayerPrefs. Return -1 if not found.
        return PlayerPrefs.GetInt(clientName + Constants.playerPrefsLogoVersionKey, -1);
    }


}
