// Stand-in for the vendor's remote-desktop SDK (not served here): only opens a TCP connection, no protocol.
using System.Net.Sockets;
using GlavSoft.RemoteCoreSDK.Viewer.Data;

namespace GlavSoft.RemoteCoreSDK.Viewer;

public interface IViewerCore
{
    string Host { get; }
    int Port { get; }
    ViewerState State { get; }
    string Error { get; }
    AuthErrorType AuthError { get; }
    bool ClipboardEnabled { get; set; }
    void Connect(string host, int port, string password);
    void Disconnect();
    event Action StateChanged;
}

public class ViewerCore : IViewerCore
{
    private readonly object _lock = new();
    private TcpClient _client;
    public string Host { get; private set; }
    public int Port { get; private set; }
    public ViewerState State { get; private set; }
    public string Error { get; private set; }
    public AuthErrorType AuthError => AuthErrorType.None;
    public bool ClipboardEnabled { get; set; }
    internal string Password { get; private set; }
    public event Action StateChanged;

    public void Connect(string host, int port, string password)
    {
        var client = new TcpClient();
        lock (_lock)
        {
            _client?.Dispose();
            (_client, Host, Port, Password, Error, State) = (client, host, port, password, null, ViewerState.Connecting);
        }
        StateChanged?.Invoke();
        Task.Run(async () =>
        {
            string error = null;
            try { await client.ConnectAsync(host, port); } catch (Exception e) { error = e.Message; }
            lock (_lock)
            {
                if (_client != client) { client.Dispose(); return; } // a later Disconnect or Connect won
                if (error != null) { client.Dispose(); _client = null; Error = error; }
                State = error == null ? ViewerState.ConnectionEstablished : ViewerState.Disconnected;
            }
            StateChanged?.Invoke();
        });
    }

    public void Disconnect()
    {
        lock (_lock) { _client?.Dispose(); _client = null; State = ViewerState.Disconnected; }
        StateChanged?.Invoke();
    }
}
