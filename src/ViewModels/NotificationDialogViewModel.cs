/*
 * Backs a dialog that fills its three texts when it opens and closes with an OK result from its
 * one command.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;

namespace MightyViewer.ViewModels;

/// <summary>
/// A message dialog; its texts come from the "title", "message" and "note" dialog parameters.
/// </summary>
public class NotificationDialogViewModel : BindableBase, IDialogAware
{
    private string _title;
    private string _message;
    private string _note;

    public NotificationDialogViewModel()
    {
        // Closing through this command always reports OK; the dialog offers no other button
        // result.
        CloseCommand = new DelegateCommand(() => RequestClose?.Invoke(new DialogResult(ButtonResult.OK)));
    }

    public event Action<IDialogResult> RequestClose;

    public ICommand CloseCommand { get; }

    public string Title
    {
        get => _title;
        private set => SetProperty(ref _title, value);
    }

    public string Message
    {
        get => _message;
        private set => SetProperty(ref _message, value);
    }

    public string Note
    {
        get => _note;
        private set => SetProperty(ref _note, value);
    }

    public void OnDialogOpened(IDialogParameters parameters)
    {
        Title = parameters.GetValue<string>("title");
        Message = parameters.GetValue<string>("message");
        // A parameter that was not passed gives null for that text.
        Note = parameters.GetValue<string>("note");
    }
}
