/*
 * Asset that stores one path string, set through SetPath and saved with the asset.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class StoredPersistantDataPath : SerializedScriptableObject
{

    public string PersistantDataPath;

    public void SetPath(string path)
    {
        PersistantDataPath = path;
    }
}
