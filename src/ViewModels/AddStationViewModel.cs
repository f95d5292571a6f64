using System.Collections.ObjectModel;
using MightyViewer.Data;
using MightyViewer.Services;

namespace MightyViewer.ViewModels;

/// <summary>
/// Adds a station from the form, then clears the form and asks for focus on the host box.
/// </summary>
public class AddStationViewModel : ProcessStationViewModelBase
{
    private readonly IStationsService _stationsService;

    public AddStationViewModel(IStationsService stationsService, ReadOnlyObservableCollection<Group> groups)
        : base(groups)
    {
        _stationsService = stationsService;
    }

    public override string CommandTitle => "Add";
    public override string Header => "Add station";

    protected override void Process()
    {
        _stationsService.AddStation(ToStation());
        DisplayName = Host = Password = Note = string.Empty;
        Port = 5900;
        Enabled = true;
        GroupId = null;
        RaiseFocusRequested();
    }
}
