/*
 * Code-behind for a remote screen view that keeps an embedded remote desktop control in step with
 * a RemoteScreenViewModel taken from DataContext. The constructor routes view-model focus requests
 * and the view's own focus to the control's keyboard focus. It also watches the control's
 * file-transfer flag through a property descriptor. Loaded and Unloaded work as a pair: the first
 * load hands the view model's logger to the control, later loads re-attach the watcher, and
 * unloading detaches it and turns clipboard sharing off. The control's Core binding is set only
 * when SetBindingToRdc is raised as an event handler.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Controls;
using GlavSoft.RemoteCoreSDK.Viewer.Data;
using GlavSoft.RemoteCoreSDK.Viewer.WPF;
using MightyViewer.ViewModels;

namespace MightyViewer.Views
{
    /// <summary>
    /// Логика взаимодействия для RemoteScreen.xaml
    /// </summary>
    public partial class RemoteScreen : UserControl
    {
        #region Cursors
        public static Cursor DotCursor { get; }

        /// <summary>
        /// DotCursor stays null when the icon resource cannot be found, so code that reads it must
        /// allow for that.
        /// </summary>
        static RemoteScreen()
        {
            var res = Application.GetResourceStream(new Uri("pack://application:,,,/GlavSoft.UI.WPF;component/Resources/icons/smallDot.ico"));

            if(res != null)
            {
                DotCursor = new Cursor(res.Stream);
            }
        }
        #endregion

        /// <summary>
        /// Stops the value-changed handler from being added twice, because the constructor has
        /// already added it before the first Loaded.
        /// </summary>
        private bool _firstLoad = true;
        private readonly System.ComponentModel.DependencyPropertyDescriptor _descriptor;

        /// <summary>
        /// DataContext is cast directly, so it must already hold a RemoteScreenViewModel after
        /// InitializeComponent, or construction throws.
        /// </summary>
        public RemoteScreen()
        {
            InitializeComponent();
            ((RemoteScreenViewModel)DataContext).FocusRequested += TryFocusRdc;

            GotFocus += (_,__) => TryFocusRdc();

            //binding IsFileTransferAvailable в RDC не работает
            _descriptor = System.ComponentModel.DependencyPropertyDescriptor.FromProperty(
                RemoteDesktopControl.IsFileTransferAvailableProperty,
                typeof(GlavSoft.UI.WPF.Controls.RemoteScreen));
            // Pushes every change of IsFileTransferAvailable from the control into the view model
            // by hand, since a binding on it does not update. The handler is released on Unloaded,
            // since the descriptor's table would keep this view alive, and taken up again on Loaded.
            _descriptor.AddValueChanged(DesktopControl, DesktopControlChanged);

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_firstLoad)
            {
                _firstLoad = false;
                DesktopControl.SetLogger(ViewModel.LocalLogger);
            }
            else
            {
                _descriptor.AddValueChanged(DesktopControl, DesktopControlChanged);
            }

            // Clipboard sharing follows !IgnoreInput while the screen is shown and is switched off
            // in OnUnloaded.
            ViewModel.ClipboardEnabled = !ViewModel.IgnoreInput;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            ViewModel.ClipboardEnabled = false;
            _descriptor.RemoveValueChanged(DesktopControl, DesktopControlChanged);
        }

        private void DesktopControlChanged(object sender, EventArgs e)
        {
            ViewModel.IsFileTransferAvailable = DesktopControl.IsFileTransferAvailable;
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Loads a new cursor for each instance from the same icon as DotCursor; if the
            // resource is missing, the control keeps its default cursor.
            var res = Application.GetResourceStream(new Uri("pack://application:,,,/GlavSoft.UI.WPF;component/Resources/icons/smallDot.ico"));

            if (res != null)
            {
                DesktopControl.Cursor = new Cursor(res.Stream);
            }
        }

        public void SetBindingToRdc(object sender, EventArgs args)
        {
            // The path is resolved against DesktopControl's DataContext, so Core flows one way
            // from there into the control.
            var bind = new System.Windows.Data.Binding("Core")
            {
                Mode = System.Windows.Data.BindingMode.OneWay
            };

            DesktopControl.SetBinding(RemoteDesktopControl.CoreProperty, bind);
        }

        private void TryFocusRdc()
        {
            // Focus requests made before the first remote frame is shown are dropped, not queued.
            if (DesktopControl.ConnectedViewMode == ConnectedViewMode.ShowedFirstFrame)
            {
                Keyboard.Focus(DesktopControl);
            }
        }

        private RemoteScreenViewModel ViewModel =>
            DataContext as RemoteScreenViewModel ?? throw new InvalidOperationException("Invalid DataContext");
    }
}
