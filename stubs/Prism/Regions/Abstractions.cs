// Stand-in for Prism (not served here): Prism.Regions interfaces, behaviours and navigation types.
using System.Collections;
using System.Collections.Specialized;
using Prism.Common;

namespace Prism.Regions;

/// <summary>
/// Declares a trimmed set of Prism's region and navigation members.
/// </summary>
public interface IRegionManager
{
    IRegionCollection Regions { get; }
    void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters = null);
    void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters);
}

public interface IRegionCollection : IEnumerable<IRegion>
{
    IRegion this[string regionName] { get; }
    void Add(IRegion region);
    bool ContainsRegionWithName(string regionName);
}

public interface IRegion
{
    string Name { get; }
    IViewsCollection Views { get; }
    IRegionManager RegionManager { get; set; }
    IRegionBehaviorCollection Behaviors { get; }
    void Add(object view);
    void Remove(object view);
    void Activate(object view);
    void RequestNavigate(Uri target, NavigationParameters navigationParameters);
}

public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged { }

public interface IRegionBehaviorCollection
{
    void Add(string key, IRegionBehavior behavior);
    bool ContainsKey(string key);
}

public interface IRegionBehavior
{
    IRegion Region { get; set; }
    void Attach();
}

public abstract class RegionBehavior : IRegionBehavior
{
    public IRegion Region { get; set; }

    /// <summary>
    /// Runs OnAttach with no check, unlike Prism, which throws when Region is null.
    /// </summary>
    public void Attach() => OnAttach();

    protected abstract void OnAttach();
}

public interface IRegionBehaviorFactory : IEnumerable<KeyValuePair<string, Type>>
{
    void AddIfMissing(string behaviorKey, Type behaviorType);
}

public class RegionBehaviorFactory : IRegionBehaviorFactory
{
    private readonly Dictionary<string, Type> _types = new();

    public void AddIfMissing(string behaviorKey, Type behaviorType) => _types.TryAdd(behaviorKey, behaviorType);

    public IEnumerator<KeyValuePair<string, Type>> GetEnumerator() => _types.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class NavigationParameters : IEnumerable<KeyValuePair<string, object>>
{
    private readonly Dictionary<string, object> _values = new(StringComparer.OrdinalIgnoreCase);

    public object this[string key]
    {
        get => _values.TryGetValue(key, out var value) ? value : null;
        set => _values[key] = value;
    }

    public void Add(string key, object value) => _values[key] = value;

    public bool ContainsKey(string key) => _values.ContainsKey(key);

    public T GetValue<T>(string key) => ValueConverter.Convert<T>(this[key]);

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _values.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
}

public class NavigationContext
{
    public NavigationContext(IRegion region, Uri uri, NavigationParameters parameters)
    {
        Region = region;
        Uri = uri;
        // Takes the parameters only from the argument; Prism also parses the query part of the Uri
        // into them.
        Parameters = parameters ?? new NavigationParameters();
    }

    public IRegion Region { get; }

    public Uri Uri { get; }

    public NavigationParameters Parameters { get; }
}

public interface INavigationAware
{
    bool IsNavigationTarget(NavigationContext navigationContext);
    void OnNavigatedTo(NavigationContext navigationContext);
    void OnNavigatedFrom(NavigationContext navigationContext);
}
