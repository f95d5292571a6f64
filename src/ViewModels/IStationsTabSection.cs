using Prism.Regions;

namespace MightyViewer.ViewModels;

/// <summary>
/// A tab of the stations management screen.
/// </summary>
public interface IStationsTabSection
{
    string Title { get; }

    /// <summary>
    /// Hands the section the navigation parameters; returns whether it took their SectionName.
    /// </summary>
    bool ProcessParameters(NavigationParameters parameters);
}
