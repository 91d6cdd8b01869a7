using TMPro;
using UnityEngine;

/// <summary>
/// UI panel giving access to the TCP server component set in the scene.
/// </summary>
public class ConnectionPanel : UIPanel
{
    public UnityTCPServer TCPServer;
}
