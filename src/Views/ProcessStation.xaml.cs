/*
 * Defines a station panel whose command, command title, header and brushes are dependency
 * properties, so a parent can bind or style them. When the panel loads, it takes its view model
 * from DataContext. It then moves keyboard focus to the host address box right away, and again
 * each time the view model raises FocusRequested. The Loaded and Unloaded handlers pair that
 * subscription, so requests stop reaching the panel while it is unloaded.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using MightyViewer.ViewModels;

namespace MightyViewer.Views
{
    /// <summary>
    /// Interaction logic for ProcessStation.xaml
    /// </summary>
    public partial class ProcessStation
    {
        /// <summary>
        /// Kept from Loaded so that Unloaded unsubscribes from the same instance, even if
        /// DataContext changes in between.
        /// </summary>
        private ProcessStationViewModelBase _viewModel;

        /// <summary>
        /// Each property is registered with a null default, so bindings see null until a parent
        /// sets a value.
        /// </summary>
        public static readonly DependencyProperty ProcessCommandProperty =
            DependencyProperty.Register(nameof(ProcessCommand), typeof(ICommand), typeof(ProcessStation), new PropertyMetadata(null));

        public static readonly DependencyProperty CommandTitleProperty =
            DependencyProperty.Register(nameof(CommandTitle), typeof(string), typeof(ProcessStation), new PropertyMetadata(null));

        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register(nameof(Header), typeof(string), typeof(ProcessStation), new PropertyMetadata(null));

        public static readonly DependencyProperty DecorationBrushProperty =
            DependencyProperty.Register(nameof(DecorationBrush), typeof(Brush), typeof(ProcessStation), new PropertyMetadata(null));

        public static readonly DependencyProperty FontBrushProperty =
            DependencyProperty.Register(nameof(FontBrush), typeof(Brush), typeof(ProcessStation), new PropertyMetadata(null));

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue; bindings and styles set the
        /// dependency property directly, so any logic added here would be skipped.
        /// </summary>
        public ICommand ProcessCommand
        {
            get => (ICommand)GetValue(ProcessCommandProperty);
            set => SetValue(ProcessCommandProperty, value);
        }

        public string CommandTitle
        {
            get => (string)GetValue(CommandTitleProperty);
            set => SetValue(CommandTitleProperty, value);
        }

        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public Brush DecorationBrush
        {
            get => (Brush)GetValue(DecorationBrushProperty);
            set => SetValue(DecorationBrushProperty, value);
        }

        public Brush FontBrush
        {
            get => (Brush)GetValue(FontBrushProperty);
            set => SetValue(FontBrushProperty, value);
        }

        public ProcessStation()
        {
            InitializeComponent();
            // Each Loaded adds one FocusRequested handler and each Unloaded removes one, so
            // repeated show and hide cycles keep a single subscription.
            Loaded += OnProcessStationLoaded;
            Unloaded += OnProcessStationUnloaded;
        }

        /// <summary>
        /// DataContext must be a ProcessStationViewModelBase by now, or this cast throws. The
        /// address box gets focus as soon as the view shows. The view model's FocusRequested is
        /// followed while the view is loaded, and released on Unloaded.
        /// </summary>
        private void OnProcessStationLoaded(object sender, RoutedEventArgs e)
        {
            _viewModel = (ProcessStationViewModelBase)DataContext;
            _viewModel.FocusRequested += VmOnFocusRequested;
            HostAddressBox.Focus();
        }

        private void OnProcessStationUnloaded(object sender, RoutedEventArgs e)
        {
            // Relies on Loaded having run first; without it, _viewModel is still null and this
            // line throws.
            _viewModel.FocusRequested -= VmOnFocusRequested;
        }

        /// <summary>
        /// Focus needs the UI thread, so the view model has to raise FocusRequested there.
        /// </summary>
        private void VmOnFocusRequested()
        {
            HostAddressBox.Focus();
        }
    }
}
