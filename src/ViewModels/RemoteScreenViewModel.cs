/*
 * Backs one station's tab. On navigation it reads the station id and the fullscreen flag, looks up
 * the model and creates a per-station NLog logger. It then raises a change notice for every
 * property, so bindings re-read Title, Core and the rest. Prism reuses an instance only for the
 * same StationId, so each station gets its own view model. Ctrl+Alt+Del goes through an action the
 * view supplies. Closing removes from the ShellTabs region the view whose DataContext is this
 * instance.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using GlavSoft.RemoteCoreSDK.Viewer;
using MightyViewer.Models;
using MightyViewer.Services;
using NLog;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels
{
    /// <summary>
    /// One station's remote screen in its own tab, chosen by the StationId navigation parameter.
    /// </summary>
    public class RemoteScreenViewModel : BindableBase, INavigationAware
    {
        private readonly IStationsService _stationsService;
        private readonly IRegionManager _regionManager;
        private StationModel _station;
        private bool _ignoreInput;
        private bool _isExpanded;

        /// <summary>
        /// Read and cleared by the view once it is loaded.
        /// </summary>
        public bool switchToFullscreen;

        public RemoteScreenViewModel(IStationsService stationsService, IRegionManager regionManager)
        {
            _stationsService = stationsService;
            _regionManager = regionManager;
            // Does nothing until the view sets SendCadCommand.
            CtrlAltDelCommand = new DelegateCommand(() => SendCadCommand?.Invoke());
            CloseCommand = new DelegateCommand(Close);
        }

        public event Action FocusRequested;

        public int StationId { get; private set; }

        public string Title => _station?.DisplayName;

        public IViewerCore Core => _station?.Viewer;

        public ILogger LocalLogger { get; private set; }

        /// <summary>
        /// Set by the view: sends Ctrl+Alt+Del to the remote station.
        /// </summary>
        public Action SendCadCommand { get; set; }

        public ICommand CtrlAltDelCommand { get; }

        public ICommand CloseCommand { get; }

        /// <summary>
        /// The clipboard follows input, so ignoring input also switches the clipboard off.
        /// </summary>
        public bool IgnoreInput
        {
            get => _ignoreInput;
            set
            {
                if (SetProperty(ref _ignoreInput, value))
                {
                    // Runs only on a real change. Turning input back on also turns the clipboard
                    // on, even if it was off before input was ignored.
                    ClipboardEnabled = !value;
                }
            }
        }

        public bool ClipboardEnabled
        {
            // Reads and writes the viewer core directly, so it needs a station: Core is null until
            // OnNavigatedTo finds one.
            get => Core.ClipboardEnabled;
            set => Core.ClipboardEnabled = value;
        }

        public bool IsFileTransferAvailable { get; set; }

        public bool IsExpanded
        {
            get => _isExpanded;
            set => SetProperty(ref _isExpanded, value);
        }

        /// <summary>
        /// Example: a tab for station 4 answers true only for StationId 4. A missing parameter
        /// reads as 0.
        /// </summary>
        public bool IsNavigationTarget(NavigationContext navigationContext) =>
            navigationContext.Parameters.GetValue<int>("StationId") == StationId;

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            StationId = navigationContext.Parameters.GetValue<int>("StationId");
            switchToFullscreen = navigationContext.Parameters.GetValue<bool?>("Fullscreen") == true;
            _stationsService.TryGetStation(StationId, out _station);
            LocalLogger = LogManager.GetLogger($"RemoteScreen-{_station.DisplayName}");
            // An empty property name tells bindings that every property changed, so Title, Core,
            // ClipboardEnabled and StationId are re-read at once.
            RaisePropertyChanged(string.Empty);
            // Raised last, after bindings already show the new station.
            FocusRequested?.Invoke();
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        private void Close()
        {
            var region = _regionManager.Regions["ShellTabs"];
            // First throws if no FrameworkElement in the region has this instance as its
            // DataContext.
            region.Remove(region.Views.OfType<FrameworkElement>().First(view => view.DataContext == this));
        }
    }
}
