/*
 * Page for a manual TCP connection test: the user enters an IP, toggles the connection, sends
 * typed text and sees the status and the received text. The open, close and error handlers route
 * into SetConnectionStatus, which recolours both status icons from the ConnectionStatusTypes table
 * and animates the connect button. The connected flag changes only inside that button animation,
 * so it follows the last reported status rather than the last click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;

public class MA_PageConnection : MA_Page
{
    [SerializeField] private Image connectionStatusScreenIcon, connectionStatusMenuIcon;
    [SerializeField] private TMP_Text ipAddress, connectStatus, recievedMessageData;
    [SerializeField] private TMP_Text sendMessageData;
    [SerializeField] private Color connectColor, disconnectColor;
    [SerializeField] private Button connectButton, sendMessage;

    [SerializeField] private TMP_InputField connectionTargetIP;

    [SerializeField] private ConnectionStatusTypes connectionStatus;
    private bool connected;

    public UnityTCPConnection connection;
    public void OnEnable() {
        // Listeners are added on enable and all removed on disable, so enabling the page
        // repeatedly does not stack duplicates.
        connectButton.onClick.AddListener(() => { ConnectionToggle(); });
        sendMessage.onClick.AddListener(() => { SendMessage(); });
    }
    public void Test() {
        connection.Setup();
        connection.Connect();
    }

    public void OnDisable() {
        connectButton.onClick.RemoveAllListeners();
        sendMessage.onClick.RemoveAllListeners();
    }

    private void ConnectionToggle()
    {
        // When not connected, the typed IP is set before Setup and Connect; otherwise the click
        // only requests a disconnect and waits for the close callback.
        if (!connected)
        {
            Debug.LogError("!" + connectionTargetIP.text);
            connection._remoteIP = connectionTargetIP.text;
            connection.Setup();
            connection.Connect();
            // The attempting status disables the button until a connected, closed or failed status
            // arrives.
            SetConnectionStatus(ConnectionStatusTypes.ConnectionStatus.attemptingConnection);
        }
        else connection.Disconnect();
    }

    public void OnConnectionOpened(UnityTCPConnection tcp)
    {
        SetConnectionStatus(ConnectionStatusTypes.ConnectionStatus.connected);
        ipAddress.text = tcp.GetIP();
    }

    IEnumerator SwitchButtonStatus(bool connected) {
        this.connected = connected;
        if (connected)
        {
            connectButton.transform.DOScale(0.8f, 0.3f);
            connectButton.GetComponent<Image>().DOColor(disconnectColor, 0.2f);
        }
        else
        {
            connectButton.transform.DOScale(1f, 0.3f);
            connectButton.GetComponent<Image>().DOColor(connectColor, 0.2f);
        }
        // The label and interactable state change only after 0.35 s, once the 0.3 s scale and 0.2
        // s colour tweens have finished.
        yield return new WaitForSeconds(0.35f);
        connectButton.GetComponentInChildren<TMP_Text>().text = connected ? "DISCONNECT" : "CONNECT";
        connectButton.interactable = true;
    }

    public void OnMessage(byte[] message, UnityTCPConnection connection)
    {
        string recievedMessage = connection.ByteArrayToString(message);
        recievedMessageData.text = recievedMessage;
    }

    public void OnConnectionClosed(UnityTCPConnection tcp)
    {
        SetConnectionStatus(ConnectionStatusTypes.ConnectionStatus.disconnected);
        ipAddress.text = "";
    }

    public void OnError(int code, string message, UnityTCPConnection connection)
    {
        SetConnectionStatus(ConnectionStatusTypes.ConnectionStatus.failed);
        string msg = "Error (" + code + "): " + message;
        recievedMessageData.text = msg;
    }

    public void SetConnectionStatus(ConnectionStatusTypes.ConnectionStatus status)
    {
        ConnectionStatusTypes.ConnectionStatusDetail detail = connectionStatus.GetStatusDetail(status);
        connectionStatusScreenIcon.color = connectionStatusMenuIcon.color = detail.statusColor;
        connectStatus.text = detail.textDescriptor;
        if(status == ConnectionStatusTypes.ConnectionStatus.attemptingConnection)
        {
            connectButton.interactable = false;
            return;
        }

        // Any status other than attempting or connected, failed included, turns the button back to
        // CONNECT.
        if(status == ConnectionStatusTypes.ConnectionStatus.connected)
        {
            StartCoroutine(SwitchButtonStatus(true));
        }
        else
        {
             StartCoroutine(SwitchButtonStatus(false));
        }
    }
    public void SendMessage()
    {
        connection.SendData(sendMessageData.text);
        sendMessageData.text = "";
        // Sending stays disabled until the 0.3 s punch tween completes, allowing one send per
        // animation.
        sendMessage.interactable = false;
        sendMessage.transform.DOPunchScale(Vector3.one * 0.1f, 0.3f, 1, 0f).OnComplete(() => sendMessage.interactable = true);
    }
}
