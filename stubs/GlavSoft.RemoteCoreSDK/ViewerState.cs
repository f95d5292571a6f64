// Stand-in for the vendor's remote-desktop SDK (not served here): the viewer's state enums.
namespace GlavSoft.RemoteCoreSDK.Viewer.Data;

public enum ViewerState { Disconnected, Connecting, ConnectionEstablished }
public enum AuthErrorType { None }
public enum ConnectedViewMode { NotConnected, ShowedFirstFrame }
