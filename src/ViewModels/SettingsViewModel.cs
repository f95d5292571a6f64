/*
 * Lists the injected side sections that are not hidden, in the order the sequence yields them, and
 * selects the first (null when none is visible). Each navigation here may change the selection
 * through the "SectionName" parameter.
 */
using System.Collections.Generic;
using System.Linq;
using GlavSoft.UI.WPF.MVVM;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels;

/// <summary>
/// The settings screen: the visible sections in registration order; a "SectionName" navigation
/// parameter selects the section with that Title.
/// </summary>
public class SettingsViewModel : BindableBase, INavigationAware
{
    private ISideSectionViewModel _selectedSection;

    public SettingsViewModel(IEnumerable<ISideSectionViewModel> sections)
    {
        Sections = sections.Where(s => !s.IsHide).ToList();
        SelectedSection = Sections.FirstOrDefault();
    }

    public string Title => "Settings";

    public IReadOnlyList<ISideSectionViewModel> Sections { get; }

    public ISideSectionViewModel SelectedSection
    {
        get => _selectedSection;
        set => SetProperty(ref _selectedSection, value);
    }

    public bool IsNavigationTarget(NavigationContext navigationContext) => true;

    public void OnNavigatedTo(NavigationContext navigationContext)
    {
        var name = navigationContext.Parameters.GetValue<string>("SectionName");
        // When no visible Title equals the parameter, ?? keeps the current section; a hidden one
        // such as Display cannot be picked, since Sections excludes it.
        SelectedSection = Sections.FirstOrDefault(s => s.Title == name) ?? SelectedSection;
    }

    public void OnNavigatedFrom(NavigationContext navigationContext) { }
}
