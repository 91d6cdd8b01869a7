using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;


/// <summary>
/// Client icons looked up by client ID.
/// </summary>
public class PrebuiltClientData : SerializedScriptableObject
{
    public Dictionary<string,ClientLookupData> clientLookupDataByID = new Dictionary<string, ClientLookupData>();

}

public class ClientLookupData
{
    public Sprite clientIcon;
}
