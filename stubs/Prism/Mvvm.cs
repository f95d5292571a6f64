// Stand-in for Prism (not served here): Prism.Mvvm (BindableBase, ViewModelLocator).
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using Prism.Unity;

namespace Prism.Mvvm;

public abstract class BindableBase : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler PropertyChanged;

    protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
        storage = value;
        RaisePropertyChanged(propertyName);
        return true;
    }

    protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) =>
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

public static class ViewModelLocator
{
    public static readonly DependencyProperty AutoWireViewModelProperty = DependencyProperty.RegisterAttached(
        "AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), new PropertyMetadata(false, OnAutoWireChanged));

    public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

    public static void SetAutoWireViewModel(DependencyObject obj, bool value) => obj.SetValue(AutoWireViewModelProperty, value);

    // X.Views.NameView or X.Views.Name -> X.ViewModels.NameViewModel, from the app's container.
    private static void OnAutoWireChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e.NewValue is not true || d is not FrameworkElement { DataContext: null } view
            || Application.Current is not PrismApplication { Container: { } container }) return;
        var viewType = view.GetType();
        var name = viewType.Name.EndsWith("View") && viewType.Name.Length > 4 ? viewType.Name[..^4] : viewType.Name;
        var ns = viewType.Namespace ?? "";
        ns = ns.EndsWith(".Views") ? ns[..^6] + ".ViewModels" : ns;
        var vmName = name + "ViewModel";
        // Prism's default convention has no such fallback; here a view model of that name in any
        // namespace of the assembly is used.
        var vmType = viewType.Assembly.GetType($"{ns}.{vmName}")
                     ?? viewType.Assembly.GetTypes().FirstOrDefault(t => t.Name == vmName);
        if (vmType != null) view.DataContext = container.Resolve(vmType);
    }
}
