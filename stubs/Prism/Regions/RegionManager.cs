// Stand-in for Prism (not served here): Prism.Regions.RegionManager (attached properties, regions, navigation).
using System.Collections;
using System.Windows;
using System.Windows.Media;
using Prism.Common;
using Prism.Ioc;
using Prism.Unity;

namespace Prism.Regions;

/// <summary>
/// Keeps part of Prism's RegionManager API with no region adapters; the host control's type alone
/// decides how a region shows its views.
/// </summary>
public class RegionManager : IRegionManager
{
    public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
        "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

    public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
        "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null, OnRegionManagerChanged));

    private static readonly DependencyProperty ObservableRegionProperty = DependencyProperty.RegisterAttached(
        "ObservableRegion", typeof(ObservableObject<IRegion>), typeof(RegionManager));

    public IRegionCollection Regions { get; } = new RegionCollection();

    public static string GetRegionName(DependencyObject d) => (string)d.GetValue(RegionNameProperty);

    public static void SetRegionName(DependencyObject d, string value) => d.SetValue(RegionNameProperty, value);

    public static IRegionManager GetRegionManager(DependencyObject d) => (IRegionManager)d.GetValue(RegionManagerProperty);

    public static void SetRegionManager(DependencyObject d, IRegionManager value) => d.SetValue(RegionManagerProperty, value);

    public static ObservableObject<IRegion> GetObservableRegion(DependencyObject view)
    {
        if (view.GetValue(ObservableRegionProperty) is not ObservableObject<IRegion> observable)
            view.SetValue(ObservableRegionProperty, observable = new ObservableObject<IRegion>());
        return observable;
    }

    public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters = null) =>
        RequestNavigate(regionName, new Uri(target, UriKind.Relative), navigationParameters);

    public void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters) =>
        Regions[regionName].RequestNavigate(target, navigationParameters);

    // The region is made at once with the factory's behaviours and joins a manager found up the tree.
    private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not string name || Application.Current is not PrismApplication { Container: { } container }) return;
        var region = new Region(name, d, container.GetContainer());
        foreach (var (key, type) in container.Resolve<IRegionBehaviorFactory>())
        {
            var behavior = (IRegionBehavior)container.Resolve(type);
            behavior.Region = region;
            region.Behaviors.Add(key, behavior);
            behavior.Attach();
        }
        GetObservableRegion(d).Value = region;
        for (var p = d; p != null; p = LogicalTreeHelper.GetParent(p) ?? (p is Visual ? VisualTreeHelper.GetParent(p) : null))
            if (GetRegionManager(p) is { } manager)
            {
                Register(manager, region);
                return;
            }
    }

    // Registers the regions already in the element's logical tree.
    private static void OnRegionManagerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not IRegionManager manager) return;
        if (d.GetValue(ObservableRegionProperty) is ObservableObject<IRegion> { Value: { RegionManager: null } region })
            Register(manager, region);
        foreach (var child in LogicalTreeHelper.GetChildren(d).OfType<DependencyObject>()) OnRegionManagerChanged(child, e);
    }

    private static void Register(IRegionManager manager, IRegion region)
    {
        region.RegionManager = manager;
        manager.Regions.Add(region);
    }
}

internal class RegionCollection : IRegionCollection
{
    private readonly Dictionary<string, IRegion> _regions = new();

    public IRegion this[string regionName] => _regions.TryGetValue(regionName, out var region)
        ? region
        : throw new KeyNotFoundException($"The region manager has no region named '{regionName}'.");

    /// <summary>
    /// Replaces a region with the same name, where Prism throws on a duplicate region name.
    /// </summary>
    public void Add(IRegion region) => _regions[region.Name] = region;

    public bool ContainsRegionWithName(string regionName) => _regions.ContainsKey(regionName);

    public IEnumerator<IRegion> GetEnumerator() => _regions.Values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}
