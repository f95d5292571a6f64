using System;
using System.ComponentModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using GlavSoft.RemoteCoreSDK.Viewer.Data;
using GlavSoft.UI.WPF.Data;
using MightyViewer.Data;
using MightyViewer.Log;
using MightyViewer.Models;
using MightyViewer.ViewModels.DesktopsList;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels.WorkstationsList;

/// <summary>
/// Its base type and interface also make it disposable, and Dispose disposes the wrapped station
/// model, so the item owns that model's lifetime.
/// </summary>
public class WorkstationsPanelItem : BindableBase, IOrderedItem<WorkstationsPanelGroupItem>, IDisposable
{
    private readonly StationModel _stationModel;
    private WorkstationsPanelGroupItem _group;
    private readonly IAppLogger _localLogger;

    private readonly Subject<StationCommandRequest> _requestsSubject = new();

    public WorkstationsPanelItem(StationModel stationModel, ILoggerFactory loggerFactory)
    {
        // Each station gets its own logger name: a station with Id 7 logs as
        // "WorkstationsPanelItem-Id:7".
        _localLogger = loggerFactory.GetLogger($"{nameof(WorkstationsPanelItem)}-Id:{stationModel.Id}");
        _stationModel = stationModel;
        _stationModel.PropertyChanged += OnModelPropertyChanged;

        // Runs only while a connection is established. ObservesProperty re-queries that check when
        // ConnectionState change is raised, which comes from OnModelPropertyChanged forwarding the
        // model's notification.
        ShowRemoteScreenCommand = new DelegateCommand(ExecuteShowScreen, () => ConnectionState == ViewerState.ConnectionEstablished)
                                                         .ObservesProperty(() => ConnectionState);
    }

    /// <summary>
    /// AsObservable hides the Subject, so subscribers can listen for requests but can't push their
    /// own.
    /// </summary>
    public IObservable<StationCommandRequest> CommandRequests => _requestsSubject.AsObservable();

    public ICommand ShowRemoteScreenCommand { get; }
    public int Id => _stationModel.Id;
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

    public string DisplayName
    {
        get => _stationModel.DisplayName;
        set => _stationModel.DisplayName = value;
    }

    public ViewerState ConnectionState => _stationModel.ConnectionState;

    public WorkstationsPanelGroupItem Group
    {
        get => _group;
        set
        {
            // Writes back only when the group actually changes. A group Id above zero is stored as
            // is, for example 3 becomes 3, and an Id of 0 or less becomes null in the station
            // data.
            if (SetProperty(ref _group, value))
            {
                _stationModel.Data.GroupId = _group.Id > 0 ? _group.Id : null;
            }
        }
    }

    public void SetGroup(WorkstationsPanelGroupItem group)
    {
        // Stores the group without writing GroupId back. Its change notice is raised under the
        // name "SetGroup", not "Group".
        SetProperty(ref _group, group, nameof(SetGroup));
    }

    private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        switch (e.PropertyName)
        {
            // Only these five names are forwarded, and each matches the name of a property here.
            // Other model changes, such as GroupId, raise nothing on this item.
            case nameof(_stationModel.DisplayName):
            case nameof(_stationModel.IsShown):
            case nameof(_stationModel.IsSelected):
            case nameof(_stationModel.ConnectionState):
            case nameof(_stationModel.Order):
                RaisePropertyChanged(e.PropertyName);
                break;
        }
    }

    private void ExecuteShowScreen()
    {
        // The Command string "ShowRemoteScreenCommand" is what a subscriber matches on. The
        // subscriber then invokes the callback with its own region manager, which opens
        // RemoteScreenView in ShellTabs for this station.
        var request = new StationCommandRequest
        {
            StationId = _stationModel.Id,
            Command = nameof(ShowRemoteScreenCommand),
            NavigationCallback = rm => rm.RequestNavigate("ShellTabs", "RemoteScreenView", new NavigationParameters
            {
                ["StationId"] = _stationModel.Id
            }),
        };
        _requestsSubject.OnNext(request);
    }

    public void Dispose()
    {
        _stationModel?.Dispose();
        _requestsSubject?.Dispose();
    }
}
