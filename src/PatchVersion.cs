using UnityEngine;
using UnityEngine.Networking;

public class PatchVersion : MonoBehaviour
{
    /// <summary>
    /// Renaming this key orphans the stored value, and Version falls back to 1.0.0.
    /// </summary>
    private const string PlayerPrefsVersionKey = "BundleVersion";

    // Method to get or set the version
    public static string Version
    {
        // Read from PlayerPrefs on every access, never cached.
        get
        {
            // Read the version from PlayerPrefs, default to "1.0.0" if not found
            return PlayerPrefs.GetString(PlayerPrefsVersionKey, "1.0.0");
        }
        set
        {
            // Save the new version to PlayerPrefs
            PlayerPrefs.SetString(PlayerPrefsVersionKey, value);
            PlayerPrefs.Save(); // Ensure it's saved immediately
        }
    }

    // Optional method to log the current version
    public void LogCurrentVersion()
    {
        Debug.Log("Current Version: " + Version);
    }
}
