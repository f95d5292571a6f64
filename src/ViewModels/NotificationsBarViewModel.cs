/*
 * Starts a non-forced update check from the constructor. When the check reports a newer version,
 * it fills the message and shows the bar; any other status leaves the bar hidden.
 */
using System.Windows.Input;
using MightyViewer.Updates;
using Prism.Commands;
using Prism.Mvvm;

namespace MightyViewer.ViewModels
{
    /// <summary>
    /// A bar that tells of a newer version, found by a check started on creation.
    /// </summary>
    public class NotificationsBarViewModel : BindableBase
    {
        private bool _isVisible;
        private string _message;

        public NotificationsBarViewModel(IUpdatesProvider updatesProvider)
        {
            CloseCommand = new DelegateCommand(() => IsVisible = false);
            // Not awaited: the constructor returns at once, and the result arrives later.
            CheckUpdatesAsync(updatesProvider);
        }

        public ICommand CloseCommand { get; }

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public string Message
        {
            get => _message;
            private set => SetProperty(ref _message, value);
        }

        private async void CheckUpdatesAsync(IUpdatesProvider updatesProvider)
        {
            // With force false and automatic checks turned off, this yields NoData and the bar
            // stays hidden.
            var updatesResult = await updatesProvider.GetUpdatesInfo(false);
            if (updatesResult.Status != UpdatesResultStatus.HasUpdates)
            {
                return;
            }

            // Example: the name "MightyViewer 1.2.4" gives "A new version (MightyViewer 1.2.4) is
            // available."
            Message = $"A new version ({updatesResult.NextVersionInfo?.PrintableName}) is available.";
            IsVisible = true;
        }
    }
}
