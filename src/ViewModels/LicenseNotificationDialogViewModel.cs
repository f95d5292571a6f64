/*
 * Works out the trial's remaining whole days once, at construction, and puts them into a fixed
 * message. Buying opens the purchase page in the default browser, with the running version as a
 * query value, and then asks the dialog to close.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using MightyViewer.Data.State;
using MightyViewer.License;
using Prism.Commands;

namespace MightyViewer.ViewModels
{
    /// <summary>
    /// Reminds of the days left in the trial and offers the purchase page.
    /// </summary>
    public class LicenseNotificationDialogViewModel
    {
        private readonly string _versionCompact;

        public LicenseNotificationDialogViewModel(ILicenseService licenseService, IVersionsInfoProvider versionsInfoProvider)
        {
            _versionCompact = versionsInfoProvider.GetVersionsInfo().Current.VersionCompact;
            // Only dates are compared: an end tomorrow at any hour gives 1, and an end in the past
            // gives a negative count.
            var daysLeft = (licenseService.LicenseInfo.TrialPeriodEnd.Date - DateTime.Today).Days;
            Message = $"Your trial period of MightyViewer ends in {daysLeft} days. Please purchase a license to keep using it.";
            BuyLicenseCommand = new DelegateCommand(BuyLicense);
        }

        public event Action RequestClose;

        public string Message { get; }

        public ICommand BuyLicenseCommand { get; }

        private void BuyLicense()
        {
            Process.Start(new ProcessStartInfo($"https://vendor.example/go-purchase/?mvasrc=licmanagement&mvaver={_versionCompact}") { UseShellExecute = true });
            // Raised only after Process.Start returns. If starting the browser throws, the dialog
            // stays open.
            RequestClose?.Invoke();
        }
    }
}
