/*
 * Holds the stations screen's tab sections in injected order and selects the first. On each
 * navigation here the parameters are offered to the sections in turn; the first whose
 * ProcessParameters returns true becomes selected, otherwise the selection stays.
 */
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels;

/// <summary>
/// The stations management screen; the navigation parameters go to the section that takes them,
/// which becomes selected.
/// </summary>
public class StationsManagementViewModel : BindableBase, INavigationAware
{
    private IStationsTabSection _selectedSection;

    public StationsManagementViewModel(IEnumerable<IStationsTabSection> sections)
    {
        Sections = sections.ToList();
        SelectedSection = Sections.FirstOrDefault();
    }

    public string Title => "Stations";

    public IReadOnlyList<IStationsTabSection> Sections { get; }

    public IStationsTabSection SelectedSection
    {
        get => _selectedSection;
        set => SetProperty(ref _selectedSection, value);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        // FirstOrDefault stops at the first true, so later sections never get the parameters;
        // StationsViewModel takes only a "SectionName" of "EditStation".
        SelectedSection = Sections.FirstOrDefault(s => s.ProcessParameters(navigationContext.Parameters)) ?? SelectedSection;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
