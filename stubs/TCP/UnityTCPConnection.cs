// Stand-in for the TCP connection asset (UnityTCPConnection client, UnityTCPServer; the store asset
// can't be had here), on System.Net.Sockets. Events are raised on the thread that made the component
// when it had a SynchronizationContext (Unity's main thread), else on the socket's thread.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

public class UnityTCPConnection : MonoBehaviour
{
    /// <summary>Address to connect to; empty = INSPEC_TCP_HOST, else 127.0.0.1.</summary>
    public string _remoteIP = "";
    /// <summary>Port to connect to; 0 = INSPEC_TCP_PORT, else 8052.</summary>
    public int _remotePort;

    public event Action<UnityTCPConnection> onConnectionOpened;
    public event Action<byte[], UnityTCPConnection> onMessage;
    public event Action<UnityTCPConnection> onConnectionClosed;
    public event Action<int, string, UnityTCPConnection> onError;

    readonly SynchronizationContext context = SynchronizationContext.Current;
    TcpClient client;
    string host;
    int port;

    public void Setup()
    {
        host = !string.IsNullOrWhiteSpace(_remoteIP) ? _remoteIP.Trim() : Environment.GetEnvironmentVariable("INSPEC_TCP_HOST") ?? "127.0.0.1";
        port = _remotePort > 0 ? _remotePort : int.TryParse(Environment.GetEnvironmentVariable("INSPEC_TCP_PORT"), out int p) ? p : 8052;
    }

    public void Connect()
    {
        if (host == null) Setup();
        client?.Close();
        client = new TcpClient();
        _ = Run(client);
    }

    public void Disconnect() => client?.Close();

    public void SendData(string text)
    {
        try
        {
            if (client == null || !client.Connected) throw new InvalidOperationException("no open connection");
            byte[] data = Encoding.UTF8.GetBytes(text);
            client.GetStream().Write(data, 0, data.Length);
        }
        catch (Exception e) when (e is InvalidOperationException || e is ObjectDisposedException || e is System.IO.IOException)
        {
            Raise(() => onError?.Invoke(-1, "Not connected: " + e.Message, this));
        }
    }

    public string GetIP()
    {
        IPAddress address = (client?.Client?.RemoteEndPoint as IPEndPoint)?.Address;
        return address == null ? host : (address.IsIPv4MappedToIPv6 ? address.MapToIPv4() : address).ToString();
    }

    public string ByteArrayToString(byte[] data) => Encoding.UTF8.GetString(data);

    async Task Run(TcpClient c)
    {
        try
        {
            await c.ConnectAsync(host, port);
        }
        catch (SocketException e)
        {
            Raise(() => onError?.Invoke((int)e.SocketErrorCode, e.Message, this));
            return;
        }
        catch (ObjectDisposedException) { return; } // disconnected while connecting
        Raise(() => onConnectionOpened?.Invoke(this));
        var buffer = new byte[8192];
        try
        {
            int n;
            while ((n = await c.GetStream().ReadAsync(buffer, 0, buffer.Length)) > 0)
            {
                byte[] message = new byte[n];
                Array.Copy(buffer, message, n);
                Raise(() => onMessage?.Invoke(message, this));
            }
        }
        catch (Exception e) when (e is System.IO.IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
        c.Close();
        Raise(() => onConnectionClosed?.Invoke(this));
    }

    void Raise(Action action)
    {
        if (context == null) action();
        else context.Post(_ => action(), null);
    }
}

/// <summary>The server component of the asset; src only keeps a reference to it.</summary>
public class UnityTCPServer : MonoBehaviour { }
