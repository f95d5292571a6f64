/*
 * Loads a stored station into the shared form. On save, it builds a new Station from the form,
 * copies the stored Id, shown flag and order into it, and passes it to the stations service.
 * Removal uses the stored Id. Both actions then invoke the supplied close callback.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MightyViewer.Data;
using MightyViewer.Services;
using Prism.Commands;

namespace MightyViewer.ViewModels;

/// <summary>
/// Edits a stored station; saving or removing it calls <c>close</c>.
/// </summary>
public class EditStationViewModel : ProcessStationViewModelBase
{
    private readonly IStationsService _stationsService;
    private readonly Station _station;
    private readonly Action _close;

    public EditStationViewModel(IStationsService stationsService, ReadOnlyObservableCollection<Group> groups, Station station, Action close)
        : base(groups)
    {
        _stationsService = stationsService;
        _station = station;
        _close = close;
        // Values are copied into the form once. Later edits change only the form, never _station.
        DisplayName = station.DisplayName;
        Host = station.Host;
        Port = station.Port;
        Password = station.Password;
        GroupId = station.GroupId;
        Enabled = station.Enabled;
        RemoveCommand = new DelegateCommand(Remove);
    }

    public ICommand RemoveCommand { get; }
    public override string CommandTitle => "Save";
    public override string Header => "Edit station";

    protected override void Process()
    {
        var station = ToStation();
        // The screen state of the station is kept.
        station.Id = _station.Id;
        station.IsShown = _station.IsShown;
        station.Order = _station.Order;
        _stationsService.UpdateStation(station);
        // Reached only after UpdateStation returns, so if the service throws, the form stays open.
        _close();
    }

    private void Remove()
    {
        _stationsService.RemoveStation(_station.Id);
        // Called after removal for the same reason as in Process: a failing service call leaves
        // the form open.
        _close();
    }
}
