// Main scene data for the back end and tools (J45-J50): the broadcast listener that pulls on another
// client's update, the one-shot migration (key U), the connection panel's pages (connect, send,
// receive over TCP) opened from the toolbar's Connection item, and the footer with the version and
// schema labels and quit on Escape.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void Backend()
    {
        // J45: a broadcast from another client makes this one pull what changed.
        var listener = new GameObject(nameof(UnisaveEntityBroadcastListener)).AddComponent<UnisaveEntityBroadcastListener>();
        var received = new UnityEvent();
        received.AddListener(Get<RealmLocal>().SyncWithServer);
        Set(listener, "onEntityUpdateReceived", received);
        // J46
        new GameObject(nameof(UnisaveMigration), typeof(UnisaveMigration));

        // J48: the connection panel: a page per menu button; the connection page's TCP client reports to it.
        var panel = Get<ConnectionPanel>();
        panel.ModalTitle = "CONNECTION";
        panel.contextOptions = Options(ContextOptions.ContextOption.Home);
        SceneFields.Toolbar(ContextOptions.ContextOption.Connection, panel);
        var pages = Child<MA_PageController>(panel, "pages");
        pages.pageByButton = new Dictionary<MA_MenuButton, MA_Page>();
        var connection = Page<MA_PageConnection>(pages, "CONNECTION");
        Page<QRScanProcess>(pages, "SCAN").GetComponent<CanvasGroup>().EnableCanvasGroup(false); // the connection page shows first

        var status = ScriptableObject.CreateInstance<ConnectionStatusTypes>();
        Set(status, "connectionDetailByStatus", new Dictionary<ConnectionStatusTypes.ConnectionStatus, ConnectionStatusTypes.ConnectionStatusDetail>
        {
            [ConnectionStatusTypes.ConnectionStatus.disconnected] = new() { textDescriptor = "DISCONNECTED", statusColor = Color.grey },
            [ConnectionStatusTypes.ConnectionStatus.failed] = new() { textDescriptor = "CONNECTION FAILED", statusColor = Color.red },
            [ConnectionStatusTypes.ConnectionStatus.attemptingConnection] = new() { textDescriptor = "CONNECTING...", statusColor = Color.yellow },
            [ConnectionStatusTypes.ConnectionStatus.connected] = new() { textDescriptor = "CONNECTED", statusColor = Color.green },
        });
        Set(connection, "connectionStatus", status);
        var target = Child<TMP_InputField>(connection, "connectionTargetIP");
        Set(connection, "connectionTargetIP", target);
        Set(connection, "connectButton", ImageButton(connection, "connectButton", "CONNECT"));
        var message = Child<TMP_InputField>(connection, "message");
        message.textComponent = Child<TextMeshProUGUI>(message, "text");
        Set(connection, "sendMessageData", message.textComponent);
        Set(connection, "sendMessage", Button(connection, "sendMessage", "SEND"));
        var tcp = connection.connection = connection.gameObject.AddComponent<UnityTCPConnection>();
        tcp.onConnectionOpened += connection.OnConnectionOpened;
        tcp.onConnectionClosed += connection.OnConnectionClosed;
        tcp.onMessage += connection.OnMessage;
        tcp.onError += connection.OnError;

        // J50: the footer: the app version, the realm schema version, quit on Escape.
        var footer = new GameObject("footer", typeof(CanvasGroup), typeof(ExitApp), typeof(PatchVersion));
        foreach (var app in new[] { true, false })
        {
            var label = Child<SetVersion>(footer.transform, app ? "appVersion" : "schemaVersion");
            Set(label, "target", label.gameObject.AddComponent<TextMeshProUGUI>());
            Set(label, "applicationOrServer", app);
        }
    }

    /// <summary>A page of the connection panel with its own canvas group and the menu button that opens it.</summary>
    static T Page<T>(MA_PageController pages, string title) where T : MA_Page
    {
        var page = Child<T>(pages, title);
        Set(page, "canvasGroup", page.gameObject.AddComponent<CanvasGroup>());
        var button = Child<MA_MenuButton>(pages, title + " page");
        Set(button, "backing", button.gameObject.AddComponent<Image>());
        Text(button, "label", title);
        pages.pageByButton[button] = page;
        return page;
    }
}
