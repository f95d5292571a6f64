// Stand-in for Prism (not served here): Prism.Services.Dialogs (dialog service, parameters, results).
using System.Windows;
using Prism.Common;
using Prism.Ioc;
using Unity;

namespace Prism.Services.Dialogs;

public enum ButtonResult { Abort = 3, Cancel = 2, Ignore = 5, No = 7, None = 0, OK = 1, Retry = 4, Yes = 6 }

public interface IDialogParameters
{
    T GetValue<T>(string key);
}

public class DialogParameters : IDialogParameters
{
    private readonly Dictionary<string, object> _values = new(StringComparer.OrdinalIgnoreCase);

    public DialogParameters() { }

    // "key=value&key=value": split on '&', then on the first '='; values are kept as they are.
    public DialogParameters(string query)
    {
        // Unlike Prism, keys and values are not unescaped, and a repeated key keeps its last value
        // rather than its first.
        foreach (var pair in (query ?? "").Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var i = pair.IndexOf('=');
            _values[i < 0 ? pair : pair[..i]] = i < 0 ? "" : pair[(i + 1)..];
        }
    }

    public void Add(string key, object value) => _values[key] = value;

    public T GetValue<T>(string key) => ValueConverter.Convert<T>(_values.TryGetValue(key, out var value) ? value : null);
}

public interface IDialogResult
{
    ButtonResult Result { get; }
    IDialogParameters Parameters { get; }
}

public class DialogResult : IDialogResult
{
    public DialogResult() : this(ButtonResult.None) { }

    public DialogResult(ButtonResult result) : this(result, null) { }

    public DialogResult(ButtonResult result, IDialogParameters parameters)
    {
        Result = result;
        Parameters = parameters ?? new DialogParameters();
    }

    public ButtonResult Result { get; }

    public IDialogParameters Parameters { get; }
}

public interface IDialogAware
{
    string Title { get; }
    event Action<IDialogResult> RequestClose;
    void OnDialogOpened(IDialogParameters parameters);
}

public interface IDialogService
{
    void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback);
    void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback);
}

public class DialogService : IDialogService
{
    private readonly IContainerProvider _container;

    public DialogService(IContainerProvider container) => _container = container;

    public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
        Open(name, parameters, callback, false);

    public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback) =>
        Open(name, parameters, callback, true);

    private void Open(string name, IDialogParameters parameters, Action<IDialogResult> callback, bool modal)
    {
        var unity = _container.GetContainer();
        var view = (FrameworkElement)unity.Resolve(typeof(object), name);
        if (view.DataContext == null && unity.IsRegistered(typeof(IDialogAware), name))
            view.DataContext = unity.Resolve(typeof(IDialogAware), name);
        // Prism throws when the view model is not IDialogAware; here such a dialog simply opens
        // untitled.
        var aware = view.DataContext as IDialogAware;
        var window = new Window
        {
            Content = view, SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterOwner,
            Owner = Application.Current?.MainWindow is { IsVisible: true } owner ? owner : null
        };
        IDialogResult result = null;
        Action<IDialogResult> onRequestClose = r =>
        {
            result = r;
            window.Close();
        };
        if (aware != null) aware.RequestClose += onRequestClose;
        // Prism's CanCloseDialog veto and OnDialogClosed call have no counterpart here.
        window.Closed += (_, _) =>
        {
            if (aware != null) aware.RequestClose -= onRequestClose;
            callback?.Invoke(result ?? new DialogResult(ButtonResult.None));
        };
        aware?.OnDialogOpened(parameters);
        window.Title = aware?.Title ?? "";
        if (modal) window.ShowDialog();
        else window.Show();
    }
}
