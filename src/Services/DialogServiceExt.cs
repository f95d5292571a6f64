/*
 * Wraps an injected Prism dialog service, passing Show and ShowDialog straight through to it, and
 * adds WPF open and save file dialogs. Each file dialog is created new, handed to the optional
 * configure callback, shown modally, and reduced to a success flag plus the chosen path or paths.
 */
using System;
using Microsoft.Win32;
using Prism.Services.Dialogs;

namespace MightyViewer.Services
{
    internal class DialogServiceExt : IDialogServiceExt, IDialogService
    {
        private readonly IDialogService _dialogService;
        
        public DialogServiceExt(IDialogService dialogService)
        {
            _dialogService = dialogService;
        }

        public void Show(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            _dialogService.Show(name, parameters, callback);
        }

        public void ShowDialog(string name, IDialogParameters parameters, Action<IDialogResult> callback)
        {
            _dialogService.ShowDialog(name, parameters, callback);
        }

        public (bool success, string[] files) ShowFileDialog(Action<OpenFileDialog> configureDialog)
        {
            var dialog = new OpenFileDialog();
            configureDialog?.Invoke(dialog);
            // A null result from ShowDialog counts as cancelled, and a cancel returns an empty
            // array rather than null.
            bool success = dialog.ShowDialog().GetValueOrDefault();
            return (success, success ? dialog.FileNames : []);
        }

        public (bool success, string file) SaveFileDialog(Action<SaveFileDialog> configureDialog)
        {
            var saveFileDialog = new SaveFileDialog();
            configureDialog?.Invoke(saveFileDialog);
            bool clickedSave = saveFileDialog.ShowDialog().GetValueOrDefault();
            // As with opening, a cancel yields an empty string, never null.
            return (clickedSave, clickedSave ? saveFileDialog.FileName : string.Empty);
        }
    }
}
