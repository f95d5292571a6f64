// Stand-in for Prism (not served here): Prism.Unity (PrismApplication and the Unity container adapter).
using System.Windows;
using System.Windows.Markup;
using Prism.Ioc;
using Prism.Regions;
using Prism.Services.Dialogs;
using Unity;
using Unity.Lifetime;

[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Regions")]
[assembly: XmlnsDefinition("http://prismlibrary.com/", "Prism.Unity")]

namespace Prism.Unity;

/// <summary>
/// Covers only the registration and resolve calls used in this program.
/// </summary>
public class UnityContainerExtension : IContainerProvider, IContainerRegistry
{
    public UnityContainerExtension(IUnityContainer container) => Instance = container;

    public IUnityContainer Instance { get; }

    public object Resolve(Type type) => Instance.Resolve(type, null);

    public T Resolve<T>() => (T)Resolve(typeof(T));

    public void RegisterInstance(Type type, object instance) => Instance.RegisterInstance(type, null, instance, new ContainerControlledLifetimeManager());

    public void RegisterSingleton<TFrom, TTo>() where TTo : TFrom => RegisterSingleton<TFrom, TTo>(null);

    public void RegisterSingleton<TFrom, TTo>(string name) where TTo : TFrom =>
        Instance.RegisterType(typeof(TFrom), typeof(TTo), name, new ContainerControlledLifetimeManager());

    public void Register<TFrom, TTo>() where TTo : TFrom => Map(typeof(TFrom), typeof(TTo), null);

    // Views go in as object under their name; regions and the dialog service resolve them by it.
    public void RegisterForNavigation<TView>(string name = null) => Map(typeof(object), typeof(TView), name ?? typeof(TView).Name);

    /// <summary>
    /// Maps IDialogAware to the view model under the view's name; Prism instead ties the view model
    /// to the view through its view model locator.
    /// </summary>
    public void RegisterDialog<TView, TViewModel>(string name = null)
    {
        RegisterForNavigation<TView>(name);
        Map(typeof(IDialogAware), typeof(TViewModel), name ?? typeof(TView).Name);
    }

    private void Map(Type from, Type to, string name) => Instance.RegisterType(from, to, name, new TransientLifetimeManager());
}

public abstract class PrismApplication : Application
{
    public IContainerProvider Container { get; private set; }

    protected abstract Window CreateShell();

    protected abstract void RegisterTypes(IContainerRegistry containerRegistry);

    /// <summary>
    /// Registers nothing, unlike Prism, whose default registers the standard region behaviours.
    /// </summary>
    protected virtual void ConfigureDefaultRegionBehaviors(IRegionBehaviorFactory regionBehaviors) { }

    protected virtual void OnInitialized() => MainWindow?.Show();

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        var extension = new UnityContainerExtension(new UnityContainer());
        Container = extension;
        extension.RegisterInstance(typeof(IContainerProvider), extension);
        extension.RegisterInstance(typeof(IContainerRegistry), extension);
        extension.RegisterSingleton<IRegionManager, RegionManager>();
        extension.RegisterSingleton<IRegionBehaviorFactory, RegionBehaviorFactory>();
        extension.RegisterSingleton<IDialogService, DialogService>();
        RegisterTypes(extension);
        ConfigureDefaultRegionBehaviors(Container.Resolve<IRegionBehaviorFactory>());
        var shell = CreateShell();
        if (shell != null)
        {
            RegionManager.SetRegionManager(shell, Container.Resolve<IRegionManager>());
            MainWindow = shell;
        }
        OnInitialized();
    }
}
