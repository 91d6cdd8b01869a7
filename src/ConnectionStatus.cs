using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This ScriptableObject maps our text and color values to a "status" type.
///   
///   connected = "Connected" + Color.green
///   pending connection = "Connecting" + Color.yellow
///   
/// </summary>
[CreateAssetMenu(fileName = "status descriptions", menuName = "ScriptableObjects/connection status descriptions", order = 5)]
public class ConnectionStatusTypes : SerializedScriptableObject
{
    /// <summary>
    /// Order matters if the enum is ever stored or compared by value; add new states at the end so
    /// existing ones keep their numbers.
    /// </summary>
    public enum ConnectionStatus { disconnected, failed, attemptingConnection, connected }

    [System.Serializable]
    public class ConnectionStatusDetail
    {
        public string textDescriptor;
        public Color statusColor;
    }

    [SerializeField] private Dictionary<ConnectionStatus, ConnectionStatusDetail> connectionDetailByStatus;

    /// <summary>
    /// Throws KeyNotFoundException for any status without an entry in the asset, so every enum
    /// value needs a mapping.
    /// </summary>
    public ConnectionStatusDetail GetStatusDetail(ConnectionStatus s) { return connectionDetailByStatus[s]; }
}
