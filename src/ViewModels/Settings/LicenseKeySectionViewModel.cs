/*
 * Backs the License Key settings section. It shows text describing the current license state and
 * offers loading a license file and opening the purchase page. The texts and IsLicensed are
 * computed at construction and again each time the license service raises LicenseChanged. The
 * compact version string is read once in the constructor and sent as a query value with the
 * purchase page address. Failures are logged, flushed to disk and shown to the user.
 */
using GlavSoft.UI.WPF.MVVM;
using Microsoft.Win32;
using MightyViewer.Data.State;
using MightyViewer.License;
using MightyViewer.Services;
using NLog;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace MightyViewer.ViewModels.Settings
{
    public class LicenseKeySectionViewModel : BindableBase, ISideSectionViewModel
    {
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetLogger(nameof(LicenseKeySectionViewModel));
        private readonly ILicenseService _licenseService;
        private readonly IDialogServiceExt _dialogService;
        private string _currentLicenseDescription;
        private string _applyLicenseDescription;
        private bool _isLicensed;
        /// <summary>
        /// Captured once at construction, so it reflects the version running when the section was
        /// created.
        /// </summary>
        private readonly string _versionCompact;

        public LicenseKeySectionViewModel(ILicenseService licenseService,
            IDialogServiceExt dialogService,
            IVersionsInfoProvider versionsInfoProvider)
        {
            var versionsInfo = versionsInfoProvider.GetVersionsInfo();
            _versionCompact = versionsInfo.Current.VersionCompact;

            this._licenseService = licenseService;
            // Subscribed before the initial read below, so a change raised afterwards still
            // refreshes the texts.
            this._licenseService.LicenseChanged += LicenseChanged;
            this._dialogService = dialogService;

            var licenseInfo = _licenseService.LicenseInfo;
            IsLicensed = licenseInfo.IsLicensed;
            UpdateDescription(licenseInfo);

            LoadLicenseFileCommand = new DelegateCommand(LoadLicense);
            BuyLicenseCommand = new DelegateCommand(BuyLicense);
        }

        public bool IsLicensed
        {
            get => _isLicensed;

            private set => SetProperty(ref _isLicensed, value);
        }

        public ICommand LoadLicenseFileCommand { get; }
        public ICommand BuyLicenseCommand { get; }
        #region ISideSectionViewModel Implementation
        public string Title => "License Key";
        public string DisplayedTitle => Title;
        public string IconResourceKey => "LicenseKeySectionIcon";

        public bool IsTall => false;
        public bool IsHide => false;

        #endregion

        public string CurrentLicenseDescription
        {
            get => _currentLicenseDescription;
            private set => SetProperty(ref _currentLicenseDescription, value);
        }

        public string LoadLicenseText
        {
            get => _applyLicenseDescription;
            private set => SetProperty(ref _applyLicenseDescription, value);
        }

        /// <summary>
        /// The case order matters. An annual subscription must be tested before the general
        /// licensed case, which would otherwise match it. If no case matches, both texts become
        /// empty.
        /// </summary>
        private void UpdateDescription(LicenseInfo licenseInfo)
        {
            var description = string.Empty;
            var applyLicenseDescription = string.Empty;
            switch (licenseInfo)
            {
                case { IsLicensed: true, Data.ProductId: ProductType.AnnualSubscription }:
                    description =
                        $"Licensed to {licenseInfo.Data.Email} s/n #{licenseInfo.Data.Id}. Subscription is active until {licenseInfo.Data.OrderPlacedTime.AddYears(1):d}.";
                    applyLicenseDescription =
                        "The license is activated. You can upgrade your license level.";
                    break;

                case { IsLicensed: true }:
                    description =
                        $"Licensed to {licenseInfo.Data.Email} since {licenseInfo.Data.OrderPlacedTime:d} s/n #{licenseInfo.Data.Id}. Type: {licenseInfo.Data.Type}.";
                    applyLicenseDescription =
                        "The licensed version of MightyViewer has been successfully activated.";
                    break;

                case { IsInTrial: true }:
                    // Counts whole calendar days from today. A trial ending tomorrow gives 1,
                    // ending today gives 0, and a past end gives a negative number.
                    var daysLeft = (licenseInfo.TrialPeriodEnd.Date - DateTime.Today).Days;
                    description =
                        $"Trial License. Evaluation period is effective till {licenseInfo.TrialPeriodEnd:d} (ends in {daysLeft} days).";
                    applyLicenseDescription =
                        "To use your MightyViewer license with this installation, please load the license file.";
                    break;

                case { IsRestricted: true }:
                    description =
                        $"Your trial period has expired. Please purchase a license to continue using MightyViewer.";
                    applyLicenseDescription =
                        "To use your MightyViewer license with this installation, please load the license file.";
                    break;
            }

            LoadLicenseText = applyLicenseDescription;
            CurrentLicenseDescription = description;
        }

        /// <summary>
        /// Refreshes the texts first, then IsLicensed, so both change together on a license event.
        /// </summary>
        private void LicenseChanged(LicenseInfo licenseInfo)
        {
            UpdateDescription(licenseInfo);
            IsLicensed = licenseInfo.IsLicensed;
        }

        /// <summary>
        /// Loads the license file the user picks and reports success or an invalid key in a
        /// notification dialog. Cancelling the picker ends the method with no message.
        /// </summary>
        private void LoadLicense()
        {
            Logger.Info("Load license command");
            try
            {
                var result = _dialogService.ShowFileDialog(fd =>
                {
                    fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) +
                                          "\\Downloads";
                    fd.DefaultExt = ".lic";
                });
                var isFilesRetrieved = result.Item1;
                var fileNames = result.Item2;

                if (!isFilesRetrieved) return;

                // Only the first selected file is processed, even if several were chosen.
                var fileResult = _licenseService.ProcessLicenseFile(fileNames[0]);
                if (fileResult.Success)
                    _dialogService.ShowDialog("NotificationDialog",
                        new DialogParameters(
                            $"message=The license key was successfully registered.&title=Key registered"),
                        _ => { });
                else
                    _dialogService.ShowDialog("NotificationDialog",
                        new DialogParameters($"message=The license key is invalid&title=Invalid key"),
                        _ => { });
            }
            catch (Exception ex)
            {
                var message = $"Some error occurred while loading license: {ex.Message}";
                Logger.Error(ex, message);

                NLog.LogManager.Flush();
                
                _dialogService.ShowDialog(
                    "NotificationDialog",
                    new DialogParameters($"message={message}&title=Error processing key"),
                    _ => { });
            }
        }

        /// <summary>
        /// Opens the purchase page in the default browser. UseShellExecute is required for
        /// Process.Start to open an address rather than an executable.
        /// </summary>
        private void BuyLicense()
        {
            try
            {
                Process.Start(new ProcessStartInfo($"https://vendor.example/go-purchase/?mvasrc=licmanagement&mvaver={_versionCompact}") { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                var message = "Some error occurred while going to the site: " + ex.Message;
                Logger.Error(ex, message);

                NLog.LogManager.Flush();

                // Reports failure in a MessageBox rather than the notification dialog used
                // elsewhere in this class.
                MessageBox.Show(message, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
            }
        }
    }
}
