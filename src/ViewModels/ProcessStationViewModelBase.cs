/*
 * Holds the editable station fields with change notification, plus one process command. The
 * command checks the host and then calls the subclass's Process. Subclasses supply the header and
 * command texts and Process. ToStation builds the Station they store, and RaiseFocusRequested lets
 * them ask the view for focus.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using MightyViewer.Data;
using Prism.Commands;
using Prism.Mvvm;

namespace MightyViewer.ViewModels;

/// <summary>
/// The station form shared by adding and editing. A blank host sets Note and processes nothing.
/// </summary>
public abstract class ProcessStationViewModelBase : BindableBase
{
    private string _displayName;
    private string _host;
    /// <summary>
    /// Defaults are port 5900 and enabled true; the text fields and GroupId start null.
    /// </summary>
    private int _port = 5900;
    private string _password;
    private bool _enabled = true;
    private int? _groupId;
    private string _note;

    /// <summary>
    /// Groups is only offered to the form for the group choice; the base never checks GroupId
    /// against it.
    /// </summary>
    protected ProcessStationViewModelBase(ReadOnlyObservableCollection<Group> groups)
    {
        Groups = groups;
        ProcessCommand = new DelegateCommand(ExecuteProcess);
    }

    public event Action FocusRequested;

    public ReadOnlyObservableCollection<Group> Groups { get; }
    public ICommand ProcessCommand { get; }
    public abstract string CommandTitle { get; }
    public abstract string Header { get; }

    public string DisplayName
    {
        get => _displayName;
        set => SetProperty(ref _displayName, value);
    }

    public string Host
    {
        get => _host;
        set => SetProperty(ref _host, value);
    }

    public int Port
    {
        get => _port;
        set => SetProperty(ref _port, value);
    }

    public string Password
    {
        get => _password;
        set => SetProperty(ref _password, value);
    }

    public bool Enabled
    {
        get => _enabled;
        set => SetProperty(ref _enabled, value);
    }

    public int? GroupId
    {
        get => _groupId;
        set => SetProperty(ref _groupId, value);
    }

    public string Note
    {
        get => _note;
        set => SetProperty(ref _note, value);
    }

    /// <summary>
    /// A new Station with the form's values.
    /// </summary>
    protected Station ToStation() => new()
    {
        DisplayName = DisplayName,
        Host = Host,
        Port = Port,
        Password = Password,
        GroupId = GroupId,
        Enabled = Enabled
    };

    /// <summary>
    /// Called only when Host holds non-whitespace text.
    /// </summary>
    protected abstract void Process();

    protected void RaiseFocusRequested() => FocusRequested?.Invoke();

    private void ExecuteProcess()
    {
        // Only the host is checked: a null, empty or all-space host is refused, while the port and
        // the other fields pass as they are.
        if (string.IsNullOrWhiteSpace(Host))
        {
            // ExecuteProcess never clears this message on a later successful run; that is left to
            // the subclass.
            Note = "Enter the host address of the station.";
            return;
        }
        Process();
    }
}
