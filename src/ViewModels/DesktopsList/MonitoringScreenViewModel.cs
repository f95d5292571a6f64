/*
 * Wraps a StationModel for the desktops list. Most properties read from and write to the model,
 * and model property changes are re-raised under the same names. The commands do not navigate on
 * their own. They publish a StationCommandRequest on CommandRequests, and the request carries a
 * NavigationCallback that navigates the ShellTabs region when a subscriber invokes it with the
 * object that performs navigation. Dispose detaches from the model and ends the request stream.
 */
using GlavSoft.RemoteCoreSDK.Viewer;
using GlavSoft.RemoteCoreSDK.Viewer.Data;
using GlavSoft.UI.WPF.Data;
using MightyViewer.Log;
using MightyViewer.Models;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;

namespace MightyViewer.ViewModels.DesktopsList
{
    /// <summary>
    /// Each instance subscribes to its StationModel's PropertyChanged in the constructor, so
    /// Dispose is needed to release that handler.
    /// </summary>
    public sealed class MonitoringScreenViewModel : BindableBase, IOrderedItem<MonitoringScreenGroupViewModel>, IDisposable
    {
        private readonly StationModel _stationModel;
        private MonitoringScreenGroupViewModel _group;
        private readonly IAppLogger _localLogger;
        /// <summary>
        /// Exposed only through AsObservable, so consumers can subscribe but cannot push requests
        /// of their own.
        /// </summary>
        private readonly Subject<StationCommandRequest> _requestsSubject = new();

        public MonitoringScreenViewModel(StationModel stationModel, ILoggerFactory loggerFactory)
        {
            // The station id is part of the logger name, so trace lines from different stations
            // can be told apart.
            _localLogger = loggerFactory.GetLogger($"{nameof(MonitoringScreenViewModel)}-Id:{stationModel.Id}");
            _stationModel = stationModel;
            EditStationCommand = new DelegateCommand(ExecuteEditCommand);
            // The command can run only while the connection is established. ObservesProperty
            // re-queries CanExecute when a ConnectionState change is raised, and that notification
            // reaches here through OnModelPropertyChanged.
            ShowRemoteScreenCommand = new DelegateCommand<bool?>(
                    ExecuteShowScreen, _ => ConnectionState == ViewerState.ConnectionEstablished)
                .ObservesProperty(() => ConnectionState);
            stationModel.PropertyChanged += OnModelPropertyChanged;
        }

        public IObservable<StationCommandRequest> CommandRequests => _requestsSubject.AsObservable();

        public int Id => _stationModel.Id;

        public ViewerState ConnectionState => _stationModel.ConnectionState;

        public string Error => _stationModel.Error;

        public AuthErrorType AuthError => _stationModel.AuthError;

        public string DisplayName
        {
            get => _stationModel.DisplayName;
            set => _stationModel.DisplayName = value;
        }

        public bool IsShown
        {
            get => _stationModel.IsShown;
            set
            {
                _localLogger.Trace($"Setting the Visibility: {value}");
                _stationModel.IsShown = value;
            }
        }

        public bool IsSelected
        {
            get => _stationModel.IsSelected;
            set => _stationModel.IsSelected = value;
        }

        public int? GroupId => _stationModel.GroupId;

        public int Order
        {
            get => _stationModel.Order;
            set
            {
                _localLogger.Trace($"Setting the {nameof(Order)}: {value}");
                _stationModel.Order = value;
            }
        }

        /// <summary>
        /// Assigning a group moves the station into that group in its stored data.
        /// </summary>
        public MonitoringScreenGroupViewModel Group
        {
            get => _group;
            set
            {
                // Expects a non-null value, because the next line reads _group.Id.
                SetProperty(ref _group, value);

                // Non-positive ids are stored as null. The zero group (-1) clears the station's
                // group, while group 3 stores 3.
                _stationModel.Data.GroupId = _group.Id > 0 ? _group.Id : null;
            }
        }

        public IViewerCore Viewer => _stationModel.Viewer;

        public ICommand EditStationCommand { get; }

        public ICommand ShowRemoteScreenCommand { get; }

        /// <summary>
        /// Relies on the model and this class using the same property names, so bindings and
        /// ObservesProperty see model changes.
        /// </summary>
        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RaisePropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// Nothing is navigated here. The callback runs later, when a subscriber handles the
        /// request, and it opens the EditStation section of StationsManagement with this station's
        /// data and id.
        /// </summary>
        private void ExecuteEditCommand()
        {
            var request = new StationCommandRequest
            {
                StationId = _stationModel.Id,
                Command = nameof(EditStationCommand),
                NavigationCallback = rm =>
                {
                    var uri = new Uri("StationsManagement", UriKind.Relative);
                    var parameters = new NavigationParameters
                    {
                        { "SectionName", "EditStation" },
                        { "Station", _stationModel.Data },
                        { "StationId", _stationModel.Id }
                    };
                    rm.RequestNavigate("ShellTabs", uri, parameters);
                }
            };

            _requestsSubject.OnNext(request);
        }

        /// <summary>
        /// The nullable fullscreen flag from the command parameter is captured and passed through
        /// to the RemoteScreenView navigation unchanged.
        /// </summary>
        private void ExecuteShowScreen(bool? fullscreen)
        {
            var request = new StationCommandRequest
            {
                StationId = _stationModel.Id,
                Command = nameof(ShowRemoteScreenCommand),
                NavigationCallback = rm =>
                {
                    var parameters = new NavigationParameters
                    {
                        { "StationId", _stationModel.Id },
                        { "Fullscreen", fullscreen },
                    };
                    rm.RequestNavigate("ShellTabs", "RemoteScreenView", parameters);
                }
            };

            _requestsSubject.OnNext(request);
        }

        public override string ToString()
        {
            return $"Station #{Id}: {DisplayName}";
        }

        /// <summary>
        /// Once the subject is disposed, further command executions that call OnNext would throw
        /// ObjectDisposedException.
        /// </summary>
        public void Dispose()
        {
            _stationModel.PropertyChanged -= OnModelPropertyChanged;
            _requestsSubject?.Dispose();
        }
    }
}
