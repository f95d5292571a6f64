/*
 * Hosts the remote desktop control and keeps it in step with the RemoteScreenViewModel taken from
 * DataContext. The constructor gives the view model the control's SendCadCommand and watches the
 * control's IsFileTransferAvailable, copying each change into the view model. Loading ties
 * clipboard sharing to whether input is ignored, and unloading turns it off. SetBindingToRdc binds
 * the control's Core to the data context. Dispose turns the clipboard off, detaches the watcher,
 * clears Core and disposes the control, doing this only once.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using GlavSoft.RemoteCoreSDK.SystemHelpers;
using GlavSoft.RemoteCoreSDK.Viewer;
using GlavSoft.RemoteCoreSDK.Viewer.WPF;
using GlavSoft.UI.WPF.Controls;
using GlavSoft.UI.WPF.Extensions;
using NLog;

namespace MightyViewer.Views
{
    /// <summary>
    /// Interaction logic for RemoteScreenView.xaml
    /// </summary>
    public partial class RemoteScreenView : IDisposable
    {
        private static readonly ILogger Logger;
        /// <summary>
        /// Shared by all instances; it stays null if the icon cannot be loaded, so any user must
        /// handle null.
        /// </summary>
        public static System.Windows.Input.Cursor DotCursor { get; private set; }
        private bool _isDisposed;
        /// <summary>
        /// Kept so that Dispose can remove the same handler; until then, the descriptor holds the
        /// handler and, through it, this view.
        /// </summary>
        private PropertyDescriptor _descriptor;

        static RemoteScreenView()
        {
            Logger = LogManager.GetLogger("RemoteScreenView");
            SetCursor();
        }

        /// <summary>
        /// Loaded can fire more than once, for example when the view is re-parented, so the logger
        /// is handed to the control only on the first load.
        /// </summary>
        private bool _firstLoad = true;
        public RemoteScreenView()
        {
            ExecuteInitializeComponent();
            // subscribe to IsFileTransferAvailable property value changed
            _descriptor = DependencyPropertyDescriptor.FromProperty(RemoteDesktopControl.IsFileTransferAvailableProperty, typeof(GlavSoft.UI.WPF.Controls.RemoteScreen));
            _descriptor.AddValueChanged(DesktopControl, DesktopControlChanged);
            // ViewModel throws InvalidOperationException here if DataContext is not a
            // RemoteScreenViewModel right after InitializeComponent, so the XAML must already set
            // it.
            ViewModel.SendCadCommand = DesktopControl.SendCadCommand;
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void ExecuteInitializeComponent()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error initialize RemoteScreenView");
                throw;
            }
        }

        private void DesktopControlChanged(object o, EventArgs eventArgs)
        {
            ViewModel.IsFileTransferAvailable = DesktopControl.IsFileTransferAvailable;
        }

        private static void SetCursor()
        {
            try
            {
                // A missing resource passes a null stream on; any failure is swallowed and leaves
                // DotCursor null, so the static constructor cannot fail and make the type
                // unusable.
                var str = StreamConverter.ToCursor(Application.GetResourceStream(new Uri("pack://application:,,,/GlavSoft.UI.WPF;component/Resources/icons/smallDot.ico"))?.Stream, 4, 4);
                DotCursor = new System.Windows.Input.Cursor(str);
            }
            catch (Exception)
            {
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_firstLoad)
            {
                _firstLoad = false;
                if (ViewModel.LocalLogger != null)
                {
                    DesktopControl.SetLogger(ViewModel.LocalLogger);
                }
            }

            // Clipboard sharing follows input: a view that ignores input gets no clipboard, and
            // every reload checks this again.
            ViewModel.ClipboardEnabled = !ViewModel.IgnoreInput;

            // This is a one-shot flag: it is cleared before expanding, so later reloads do not
            // force full screen again.
            if (ViewModel.switchToFullscreen)
            {
                ViewModel.switchToFullscreen = false;
                ViewModel.IsExpanded = true;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // After Dispose, the clipboard is already off and the control is gone, so there is
            // nothing to do.
            if (_isDisposed)
            {
                return;
            }

            ViewModel.ClipboardEnabled = false;
        }

        public void SetBindingToRdc(object sender, EventArgs args)
        {
            // The binding has no Source, so Core resolves against the control's DataContext;
            // OneWay means the control never writes a core back.
            DesktopControl.SetBinding(RemoteDesktopControl.CoreProperty, new Binding("Core") {Mode = BindingMode.OneWay});
        }

        public void Dispose()
        {
            // Repeat calls return early; _isDisposed is set last, so if a step throws, a later
            // call tries the teardown again.
            if (_isDisposed)
            {
                return;
            }
            ViewModel.ClipboardEnabled = false;
            _descriptor.RemoveValueChanged(DesktopControl, DesktopControlChanged);
            // Setting a local value here also replaces any one-way Core binding made by
            // SetBindingToRdc.
            DesktopControl.Core = null;
            DesktopControl.Dispose();
            _isDisposed = true;
        }

        /// <summary>
        /// DataContext is checked on every access, so any handler throws if DataContext is null or
        /// of another type.
        /// </summary>
        private MightyViewer.ViewModels.RemoteScreenViewModel ViewModel => DataContext as MightyViewer.ViewModels.RemoteScreenViewModel
                                                                           ?? throw new InvalidOperationException("Invalid DataContext");
    }
}
