// Stand-in for Prism (not served here): Prism.Ioc (container interfaces and GetContainer()).
using Prism.Unity;
using Unity;

namespace Prism.Ioc;

public interface IContainerProvider
{
    object Resolve(Type type);
    T Resolve<T>();
}

public interface IContainerRegistry
{
    void RegisterInstance(Type type, object instance);
    void RegisterSingleton<TFrom, TTo>() where TTo : TFrom;
    void RegisterSingleton<TFrom, TTo>(string name) where TTo : TFrom;
    void Register<TFrom, TTo>() where TTo : TFrom;
    void RegisterForNavigation<TView>(string name = null);
    void RegisterDialog<TView, TViewModel>(string name = null);
}

public static class ContainerExtensions
{
    public static IUnityContainer GetContainer(this IContainerProvider containerProvider) =>
        ((UnityContainerExtension)containerProvider).Instance;

    public static IUnityContainer GetContainer(this IContainerRegistry containerRegistry) =>
        ((UnityContainerExtension)containerRegistry).Instance;
}
