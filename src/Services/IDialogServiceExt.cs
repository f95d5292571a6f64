/*
 * Adds open and save file dialogs to the dialog service. A callback configures each dialog before
 * it is shown.
 */
using Microsoft.Win32;
using Prism.Services.Dialogs;

namespace MightyViewer.Services
{
    public interface IDialogServiceExt : IDialogService
    {
        (bool success, string[] files) ShowFileDialog(Action<OpenFileDialog> configureDialog);

        (bool success, string file) SaveFileDialog(Action<SaveFileDialog> configureDialog);
    }
}
