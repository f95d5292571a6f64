/*
 * Code-behind for the desktops list. It ties the view to DesktopsListViewModel through
 * DataContext: the workspace width becomes the view model's MaxScale. Each MaxScale change
 * rebuilds the menu of screens-per-row choices. Picking a choice sets the view model's Scale to
 * the share of that width for one screen. It also selects list items on click, opens button
 * context menus and applies a pending switch to fullscreen when loaded.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using GlavSoft.UI.WPF.Extensions;
using MightyViewer.Controls;
using MightyViewer.Utils;
using MightyViewer.ViewModels;
using NLog;

namespace MightyViewer.Views
{
    public partial class DesktopsList
    {
        #region PrivateMembers
        private static readonly ILogger Logger = LogManager.GetLogger("DesktopsList");
        public static readonly DependencyProperty MouseOverToolbarProperty
            = DependencyProperty.Register(nameof(MouseOverToolbar), typeof(bool), typeof(DesktopsList), new PropertyMetadata(false));
        
        public static readonly DependencyProperty IsExpandedProperty
            = DependencyProperty.Register(nameof(IsExpanded), typeof(bool), typeof(DesktopsList), 
                new PropertyMetadata(default(bool), IsExpandedChangedCallback));
        
        static void PropertyChanged<T>(DependencyObject o, DependencyPropertyChangedEventArgs args, PropertyDelegate<T> func)
        {
        }

        internal delegate ref T PropertyDelegate<T>(DesktopsList list);

        #endregion
        
        public DesktopsList()
        {
            ExecuteInitializeComponent();
        }
        
        #region PrivateMethods
        private void ExecuteInitializeComponent()
        {
            try
            {
                InitializeComponent();
                Loaded += OnLoaded;
                Unloaded += OnUnloaded;
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Error initialize DesktopsList");
                throw;
            }
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the main grid on load, so keyboard input reaches the list without a
            // click.
            DesktopsListMainGrid.Focus(); // делает основной грид в фокусе
            if (DataContext is DesktopsListViewModel vm)
            {
                // This handler is removed in OnUnloaded. The direct call right after fills the
                // menu for the current width without waiting for the next change.
                vm.MaxScaleChanged += RefillScreensInRowMenuPanel;
                RefillScreensInRowMenuPanel(vm.MaxScale);
                // switchToFullscreen acts as a one-shot request: it is cleared before IsFullscreen
                // is set, so a later load does not enter fullscreen again.
                if (vm.switchToFullscreen)
                {
                    vm.switchToFullscreen = false;
                    vm.IsFullscreen = true;
                }
            }
        }
        
        /// <summary>
        /// Releases what OnLoaded subscribed, so that a reload does not stack a second handler.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (DataContext is DesktopsListViewModel vm)
            {
                vm.MaxScaleChanged -= RefillScreensInRowMenuPanel;
            }
        }

        private void OnWorkspaceSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The width is truncated to an int, e.g. 1023.7 becomes 1023. This throws if
            // DataContext is not a DesktopsListViewModel.
            ViewModel.MaxScale = (int)WorkspaceRegionBorder.ActualWidth;
        }

        private void MouseClicked(object sender, RoutedEventArgs e)
        {
            if (sender is not System.Windows.Controls.Button button)
            {
                return;
            }
            // сделать ListBoxItem выделенным
            if (button.Tag is System.Windows.Controls.ListBoxItem listBoxItem)
            {
                listBoxItem.IsSelected = true;
            }
            var contextMenu = button.ContextMenu;
            if (contextMenu == null)
            {
                return;
            }
            contextMenu.PlacementTarget = button;
            // The menu opens anchored to the clicked button. It is marked handled only when a menu
            // exists, so clicks without a menu keep bubbling.
            contextMenu.IsOpen = true;
            e.Handled = true; // отмена всплытия событий
        }
        
        private void OnStationMouseClicked(object sender, MouseButtonEventArgs e)
        {
            if (sender is not EditableTextBlock block)
            {
                return;
            }
            // сделать ListBoxItem выделенным
            if (block.Tag is not System.Windows.Controls.ListBoxItem listBoxItem)
            {
                return;
            }

            // Selection is set only when it is not already set, so clicking a selected station
            // raises no selection change.
            if (!listBoxItem.IsSelected)
            {
                listBoxItem.IsSelected = true;
            }
        }
        
        public bool MouseOverToolbar
        {
            get => (bool) GetValue(MouseOverToolbarProperty);
            set => SetValue(MouseOverToolbarProperty, value);
        }
        
        private static void IsExpandedChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            if (d is not DesktopsList dList) return;
            
            if (VisualHelper.FindChild<System.Windows.Controls.Grid>(dList, "MouseOverTopEdge") is not { } trigger) return;
            var isExpanded = (bool)e.NewValue;
        }
        
        public bool IsExpanded => ViewModel.IsFullscreen;

        public int MaxScale => ViewModel.MaxScale;

        /// <summary>
        /// The key stays private, so outside code can read ScreensInRow but only this assembly can
        /// set it through the internal setter.
        /// </summary>
        private static readonly DependencyPropertyKey ScreensInRowPropertyKey = 
            DependencyProperty.RegisterReadOnly(nameof(ScreensInRow), typeof(List<ScreenNumber>), typeof(DesktopsList),
                new PropertyMetadata(new List<ScreenNumber>()));
        public static readonly DependencyProperty ScreensInRowProperty = ScreensInRowPropertyKey.DependencyProperty;
        public List<ScreenNumber> ScreensInRow
        {
            get => (List<ScreenNumber>)GetValue(ScreensInRowProperty);
            internal set => SetValue(ScreensInRowPropertyKey, value);
        }
        public static DependencyProperty CurrentScreenNumberProperty
            = DependencyProperty.Register(nameof(CurrentScreenNumber), typeof(ScreenNumber), typeof(DesktopsList),
                new PropertyMetadata(default(ScreenNumber), CurrentScreenNumberChangedCallback));
        public struct ScreenNumber
        {
            public int Id { get; init; }
        }

        private static void CurrentScreenNumberChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var desktopsList = (DesktopsList)d;
            var selectedScreen = (ScreenNumber)e.NewValue;
            desktopsList.CurrentScreenNumber = selectedScreen;
            
            // The chosen Id is the number of screens per row. 16 pixels are taken off the width,
            // and 12 more when groups are shown, then integer division gives the scale: MaxScale
            // 1000, Id 4 with groups gives (1000-16-12)/4 = 243.
            var screenCount = selectedScreen.Id;
            var width = desktopsList.MaxScale - 16;
            if (desktopsList.ViewModel.GroupsDisplay)
            {
                width -= 12;
            }
            desktopsList.ViewModel.Scale = width/screenCount;
        }

        public ScreenNumber? CurrentScreenNumber
        {
            get => (ScreenNumber)GetValue(CurrentScreenNumberProperty);
            set => SetValue(CurrentScreenNumberProperty, value);
        }

        private void RefillScreensInRowMenuPanel(int maxScale)
        {
            var newScreensInRow = new List<ScreenNumber>();
            // One choice per 200 pixels, excluding the last bound: MaxScale 1000 gives 1000/200 =
            // 5 and Ids 1 to 4. Any width under 400 gives an empty list.
            for (var index = 1; index < maxScale / 200; index++)
            {
                newScreensInRow.Add(new ScreenNumber {Id = index});
            }

            // A new list is assigned instead of changing the old one, so the property change
            // notifies bindings.
            ScreensInRow = newScreensInRow;
        }
        
        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        private DesktopsListViewModel ViewModel
        {
            // Members that read the view model fail fast with InvalidOperationException when
            // DataContext is of another type.
            get { return (DataContext as DesktopsListViewModel) ?? throw new InvalidOperationException("Invalid DataContext"); }
        }
    }
}
