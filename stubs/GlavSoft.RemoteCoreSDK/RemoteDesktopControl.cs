// Stand-in for the vendor's remote-desktop SDK (not served here): shows the core's host and state as text.
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using GlavSoft.RemoteCoreSDK.Viewer.Data;
using NLog;

namespace GlavSoft.RemoteCoreSDK.Viewer.WPF;

public class RemoteDesktopControl : Control, IDisposable
{
    public static readonly DependencyProperty CoreProperty = DependencyProperty.Register(nameof(Core),
        typeof(IViewerCore), typeof(RemoteDesktopControl), new PropertyMetadata(null, OnCoreChanged));
    public static readonly DependencyProperty IsFileTransferAvailableProperty = DependencyProperty.Register(
        nameof(IsFileTransferAvailable), typeof(bool), typeof(RemoteDesktopControl), new PropertyMetadata(false));
    private ILogger _logger;

    static RemoteDesktopControl() =>
        FocusableProperty.OverrideMetadata(typeof(RemoteDesktopControl), new FrameworkPropertyMetadata(true));

    public IViewerCore Core { get => (IViewerCore)GetValue(CoreProperty); set => SetValue(CoreProperty, value); }
    public bool IsFileTransferAvailable { get => (bool)GetValue(IsFileTransferAvailableProperty); set => SetValue(IsFileTransferAvailableProperty, value); }
    public ConnectedViewMode ConnectedViewMode => Core?.State == ViewerState.ConnectionEstablished
        ? ConnectedViewMode.ShowedFirstFrame : ConnectedViewMode.NotConnected;

    public void SetLogger(ILogger logger) => _logger = logger;
    public void RegisterLowLevelHooks() => _logger?.Debug("RegisterLowLevelHooks: no hooks in the stand-in");
    public void UnregisterLowLevelHooks() => _logger?.Debug("UnregisterLowLevelHooks: no hooks in the stand-in");
    public void SendCadCommand() => _logger?.Info($"Ctrl+Alt+Del requested for {Core?.Host}");
    public void Dispose() => Core = null; // OnCoreChanged unsubscribes

    private static void OnCoreChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var control = (RemoteDesktopControl)d;
        if (e.OldValue is IViewerCore oldCore) oldCore.StateChanged -= control.OnStateChanged;
        if (e.NewValue is IViewerCore newCore) newCore.StateChanged += control.OnStateChanged;
        control.InvalidateVisual();
    }

    private void OnStateChanged() => Dispatcher.InvokeAsync(InvalidateVisual);

    protected override void OnRender(DrawingContext dc)
    {
        dc.DrawRectangle(Background, null, new Rect(RenderSize));
        var text = Core is { } core ? $"{core.Host}:{core.Port} {core.State}" : "no connection";
        dc.DrawText(new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection,
            new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, Foreground,
            VisualTreeHelper.GetDpi(this).PixelsPerDip), new Point(4, 4));
    }
}
