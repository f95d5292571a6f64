// Stand-in for Prism (not served here): a region over a ContentControl or an ItemsControl, with navigation.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Unity;

namespace Prism.Regions;

/// <summary>
/// Stands in for Prism's region without a navigation journal, a confirmation step or KeepAlive
/// handling.
/// </summary>
internal class ViewsCollection : ObservableCollection<object>, IViewsCollection { }

internal class RegionBehaviorCollection : Dictionary<string, IRegionBehavior>, IRegionBehaviorCollection { }

internal class Region : IRegion
{
    private readonly ViewsCollection _views = new();
    private readonly DependencyObject _host;
    private readonly IUnityContainer _unity;

    public Region(string name, DependencyObject host, IUnityContainer unity)
    {
        Name = name;
        _host = host;
        _unity = unity;
        if (host is ItemsControl items) items.ItemsSource = _views;
    }

    public string Name { get; }

    public IViewsCollection Views => _views;

    public IRegionManager RegionManager { get; set; }

    public IRegionBehaviorCollection Behaviors { get; } = new RegionBehaviorCollection();

    private object ActiveView => _host switch { Selector s => s.SelectedItem, ContentControl c => c.Content, _ => null };

    // A ContentControl holds one view: adding another removes the old one.
    public void Add(object view)
    {
        if (_views.Contains(view)) return;
        if (_host is ContentControl) foreach (var old in _views.ToList()) Remove(old);
        _views.Add(view);
    }

    public void Remove(object view)
    {
        if (_host is ContentControl c && c.Content == view) c.Content = null;
        _views.Remove(view);
    }

    public void Activate(object view)
    {
        Add(view);
        if (_host is Selector s) s.SelectedItem = view;
        else if (_host is ContentControl c) c.Content = view;
    }

    /// <summary>
    /// Throws when no view is registered under the name; Prism reports navigation errors through
    /// the navigation result callback instead of throwing.
    /// </summary>
    public void RequestNavigate(Uri target, NavigationParameters navigationParameters)
    {
        var name = target.OriginalString.Split('?')[0];
        var context = new NavigationContext(this, target, navigationParameters);
        var viewType = _unity.Registrations.FirstOrDefault(r => r.RegisteredType == typeof(object) && r.Name == name)?.MappedToType
                       ?? throw new KeyNotFoundException($"No view is registered for navigation under the name '{name}'.");
        var view = _views.FirstOrDefault(v => v.GetType() == viewType && Aware(v).All(a => a.IsNavigationTarget(context)))
                   ?? _unity.Resolve(typeof(object), name);
        var previous = ActiveView;
        if (previous != null && previous != view)
            foreach (var aware in Aware(previous)) aware.OnNavigatedFrom(context);
        Add(view);
        foreach (var aware in Aware(view)) aware.OnNavigatedTo(context);
        Activate(view);
    }

    private static IEnumerable<INavigationAware> Aware(object view)
    {
        if (view is INavigationAware aware) yield return aware;
        if (view is FrameworkElement { DataContext: INavigationAware context } && context != view) yield return context;
    }
}
