using System;
using System.Collections.ObjectModel;
using DynamicData;
using MightyViewer.Data;
using MightyViewer.Services;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels;

/// <summary>
/// The Stations tab: shows the add form, or the edit form after an "EditStation" navigation; save
/// and remove go back to a fresh add form.
/// </summary>
public class StationsViewModel : BindableBase, IStationsTabSection
{
    private readonly IStationsService _stationsService;
    // The enabled groups, shared by every form for its group combo box.
    private readonly ReadOnlyObservableCollection<Group> _groups;
    private ProcessStationViewModelBase _current;

    public StationsViewModel(IStationsService stationsService, IGroupService groupService)
    {
        _stationsService = stationsService;
        groupService.ObservableGroups
            .AutoRefresh(gr => gr.Enabled)
            .Filter(gr => gr.Enabled)
            .Bind(out _groups)
            .Subscribe();
        ShowAdd();
    }

    public string Title => "Stations";

    public ProcessStationViewModelBase Current
    {
        get => _current;
        private set => SetProperty(ref _current, value);
    }

    public bool ProcessParameters(NavigationParameters parameters)
    {
        if (parameters.GetValue<string>("SectionName") != "EditStation") return false;
        Current = new EditStationViewModel(_stationsService, _groups, parameters.GetValue<Station>("Station"), ShowAdd);
        return true;
    }

    private void ShowAdd()
    {
        Current = new AddStationViewModel(_stationsService, _groups);
    }
}
