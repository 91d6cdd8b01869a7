using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Holds the built-in logo and colours per client, keyed by identifier.
/// </summary>
public class ClientDisplayResource:SerializedScriptableObject
{
    [System.Serializable]
    public class ClientDisplayInfomation{
        public Sprite companyLogo;
        public Sprite companyLogoPDFReady;

        public bool hasLogo { get
            {
                return companyLogo != null;
            } }
        public Color companyPrimary = Color.white;
        public Color companyColorSecondary = Color.black;
    }

    /// <summary>
    /// Never returns null: an unknown or null identifier gets a fresh default entry with
    /// foundClient false.
    /// </summary>
    public ClientDisplayInfomation GetClientInfomation(string clientIdentifier, out bool foundClient)
    {
        if (clientIdentifier != null && clientDecalsByID.ContainsKey(clientIdentifier)){
            foundClient = true;
            return clientDecalsByID[clientIdentifier];
        }
        else
        {
            // The fresh entry is not added to the dictionary, so edits to it are not kept here.
            var info = new ClientDisplayInfomation();
            foundClient = false;
            return info;
        }
    }


    public Dictionary<string, ClientDisplayInfomation> clientDecalsByID = new Dictionary<string, ClientDisplayInfomation>();

}
