/*
 * Backs the Common Settings section, with toggles for automatic update checks, diagnostic mode and
 * its level, and night mode, plus commands to open the log folder and to export, import or remove
 * stations. Each settings property reads AppSettings from the single-entry repository on every
 * get. A set loads the settings, changes them, writes them back with UpdateData and raises a
 * change only when the value differs. The station commands work through IExchangeService, and
 * import first asks IMigrationBackup for a database backup. Each command catches its exceptions,
 * logs them, flushes NLog and reports through ShowDialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using MightyViewer.Data;
using MightyViewer.Dialogs;
using MightyViewer.License;
using MightyViewer.Log;
using MightyViewer.Migration;
using MightyViewer.Persistence;
using MightyViewer.Properties;
using MightyViewer.Services;
using NLog;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Services.Dialogs;
using GlavSoft.UI.WPF.MVVM;


namespace MightyViewer.ViewModels.Settings
{
	public class CommonSettingsSectionViewModel : BindableBase, ISideSectionViewModel
	{
		private readonly ISingleEntryRepository<AppSettings> _appSettingsDataRepository;
        private bool _isLicensed;
        
        /// <summary>
        /// Asked for confirmation when the diagnostic checkbox is checked. With no handler the
        /// result counts as confirmed, and with several handlers the last one's return value
        /// decides.
        /// </summary>
        public event Func<bool> DiagnosticModeChecked;

        private readonly IExchangeService _exchangeService;
        private readonly IDialogServiceExt _dialogService;
        private readonly IMigrationBackup _backupService;

        private static readonly NLog.ILogger Logger = NLog.LogManager.GetLogger(nameof(CommonSettingsSectionViewModel));
		
		public CommonSettingsSectionViewModel(ILicenseService licenseService, ISingleEntryRepository<AppSettings> appSettingsDataRepository, IExchangeService exchangeService, IDialogServiceExt dialogService, IMigrationBackup backupService)
        {
            _appSettingsDataRepository = appSettingsDataRepository;
            IsLicensed = licenseService.LicenseInfo.IsLicensed;
            // Keeps IsLicensed in step with the license service after construction.
            licenseService.LicenseChanged += info => { IsLicensed = info.IsLicensed; };
			
            DiagnosticCommand = new DelegateCommand<object>(ExecuteDiagnostic);
            DiagnosticCheckedCommand = new DelegateCommand<object>(ExecuteDiagnosticChecked);
            OpenLogsCommand = new DelegateCommand(ExecuteOpenLogs);

            _exchangeService = exchangeService;
            _dialogService = dialogService;

            ExportStationsCommand = new DelegateCommand<object>(DoExportStations);
            ImportStationsCommand = new DelegateCommand<object>(DoImportStations);
            ResetStationsCommand = new DelegateCommand<object>(DoResetStations);

            _backupService = backupService;
        }
        
        /// <summary>
        /// Button captions taken from the application's resources.
        /// </summary>
        public string ExportStations => MightyViewer.Properties.Resources.ExportStations;
        public string ImportStations => MightyViewer.Properties.Resources.ImportStations;
        public string ResetStations => MightyViewer.Properties.Resources.ResetStations;
		#region ISideSectionViewModel Implementation
		public string Title => "Common Settings";
		public string DisplayedTitle => Title;
		public string IconResourceKey => "CommonSettingsSectionIcon";

		public bool IsTall => false;

		public bool IsHide => false;

		#endregion

		public bool IsLicensed
        {
            get => _isLicensed;
            set => SetProperty(ref _isLicensed, value);
        }

        /// <summary>
        /// Never cached; each get reads the repository again, so a change saved elsewhere shows on
        /// the next read.
        /// </summary>
        public bool UpdatesCheckAuto
        {
            get
            {
                AppSettings appSettings = _appSettingsDataRepository.GetData();
                return appSettings.UpdatingData.IsAutoCheckEnabled;
            }
            set
            {
                var appSettings = _appSettingsDataRepository.GetData();
                if (appSettings.UpdatingData.IsAutoCheckEnabled != value)
                {
                    appSettings.UpdatingData.IsAutoCheckEnabled = value;
                    _appSettingsDataRepository.UpdateData(appSettings);
                    RaisePropertyChanged();
                }
            }
        }

        public bool DiagnosticMode
        {
            get
            {
                AppSettings appSettings = _appSettingsDataRepository.GetData();
                return appSettings.IsDiagnosticModeEnabled;
            }
            // Private, so it changes only through ExecuteDiagnostic.
            private set
            {
                var appSettings = _appSettingsDataRepository.GetData();
                if (appSettings.IsDiagnosticModeEnabled != value)
                {
                    appSettings.IsDiagnosticModeEnabled = value;
                    _appSettingsDataRepository.UpdateData(appSettings);
                    RaisePropertyChanged();
                }

                // Runs outside the change check, so every set to false resets the level to Normal,
                // even when the mode was already off.
                if (!value) DiagnosticModeLevel = DiagnosticModeLevel.Normal;
            }
        }

        public DiagnosticModeLevel DiagnosticModeLevel
        {
            get
            {
                AppSettings appSettings = _appSettingsDataRepository.GetData();
                return appSettings.DiagnosticModeLevel;
            }
            set
            {
                AppSettings appSettings = _appSettingsDataRepository.GetData();
                if (appSettings.DiagnosticModeLevel != value)
                {
                    // Only actual changes are logged, because an unchanged value skips this block.
                    Logger.Info($"{nameof(DiagnosticModeLevel)}: {value}");
                    appSettings.DiagnosticModeLevel = value;
                    _appSettingsDataRepository.UpdateData(appSettings);
                    RaisePropertyChanged();
                }
            }
        }

        public ICommand DiagnosticCommand { get; set; }
        public ICommand DiagnosticCheckedCommand { get; set; }
        public ICommand OpenLogsCommand { get; set; }
        public ICommand ExportStationsCommand { get; set; }
        public ICommand ImportStationsCommand { get; set; }
        public ICommand ResetStationsCommand { get; set; }

        /// <summary>
        /// The command parameter must be a CheckBox; any other parameter returns without changing
        /// anything.
        /// </summary>
        private void ExecuteDiagnostic(object sender)
        {
            var cb = sender as CheckBox;
            if (cb == null) return;

            var isChecked = cb.IsChecked.GetValueOrDefault();
            if (isChecked)
            {
                Logger.Info($"Enable diagnostic mode");
            }
            else if (DiagnosticMode)
            {
                Logger.Info($"Disable diagnostic mode");
            }
            DiagnosticMode = isChecked;
        }

        /// <summary>
        /// Sets the checkbox to the confirmation result, so a declined confirmation unchecks it
        /// again. Unlike ExecuteDiagnostic, this uses a hard cast: a null parameter is skipped by
        /// the check below, but a non-CheckBox parameter throws.
        /// </summary>
        private void ExecuteDiagnosticChecked(object sender)
        {
            bool diagnosticModeConfirmed = DiagnosticModeChecked?.Invoke() ?? true;
            var cb = (CheckBox)sender;
            if (cb != null)
            {
                cb.IsChecked = diagnosticModeConfirmed;
            }
        }

        /// <summary>
        /// Asks for a target file, then writes the exported JSON to it, replacing any existing
        /// content. Cancelling the dialog ends the method with no message.
        /// </summary>
        private void DoExportStations(object sender)
        {
            try
            {
                var result = _dialogService.SaveFileDialog(fd =>
                {
                    fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) +
                                          "\\Documents";
                    fd.DefaultExt = ".json";
                    fd.FileName = "MightyViewerStations";
                    fd.Filter = "JSON files (.json)|*.json";
                });
                var isFileRetrieved = result.success;
                var fileName = result.file;

                if (!isFileRetrieved) return;
                // Passes false for includePasswords to the exchange service's export.
                bool includePasswords = false;
                var json = _exchangeService.Export(includePasswords);

                File.WriteAllText(fileName, json);
                ShowDialog("Successful export of stations", "Export stations");
            }
            catch (Exception ex)
            {
                string message = $"Some error occurred while exporting station list: {ex.Message}";
                Logger.Error(ex, message);

                NLog.LogManager.Flush();
                
                ShowDialog(message, "Error exporting station list");
            }
        }

        /// <summary>
        /// Takes a backup before touching any file, then imports each chosen file by its extension.
        /// Files that are neither .json nor .vnc are skipped silently. An exception stops at the
        /// failing file, and files imported before it stay imported.
        /// </summary>
        private void DoImportStations(object sender)
        {
            // Declared outside the try so the catch block can still point the user to the backup
            // location.
            var isDbBackupCreated = false;
            try
            {
                var result = _dialogService.ShowFileDialog(fd =>
                {
                    fd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) +
                                          "\\Downloads";
                    fd.DefaultExt = ".json";
                    fd.Filter = "JSON files|*.json|VNC files|*.vnc";
                });
                var isFilesRetrieved = result.success;
                var fileNames = result.files;

                if (!isFilesRetrieved) return;

                // The backup is taken once per import, before the first file is read.
                isDbBackupCreated = _backupService.CreateBackupDatabase();

                foreach (var fileName in fileNames)
                {
                    // The extension match ignores case, as the dialog's filter does.
                    if (string.Equals(Path.GetExtension(fileName), ".json", StringComparison.OrdinalIgnoreCase))
                    {
                        // Trimmed before import, so surrounding whitespace or line breaks in the
                        // file are removed.
                        var json = File.ReadAllText(fileName).Trim();
                        _exchangeService.Import(json);
                    }

                    if (string.Equals(Path.GetExtension(fileName), ".vnc", StringComparison.OrdinalIgnoreCase))
                    {
                        // VNC files are handed over by path, not read here.
                        _exchangeService.ImportVNC(fileName);
                    }
                }

                if (isDbBackupCreated)
                {
                    ShowDialog("Successful import of stations to database", "Import stations",
                        $"The previous database has been saved at: {_backupService.BackupsFolderPath}");
                }
                else
                {
                    ShowDialog("Successful import of stations", "Import stations");
                }
            }
            catch (Exception ex)
            {
                string message = $"Some error occurred while importing station list: {ex.Message}";
                Logger.Error(ex, message);

                NLog.LogManager.Flush();

                if (isDbBackupCreated)
                {
                    ShowDialog(message, "Error importing station list",
                        $"The previous database has been saved at: {_backupService.BackupsFolderPath}");
                }
                else
                {
                    ShowDialog(message, "Error importing station list");
                }
            }
        }

        /// <summary>
        /// Removes every station, but only after the confirmation dialog, owned by and centred on
        /// the main window, returns true.
        /// </summary>
        private void DoResetStations(object sender)
        {
            try
            {
                var dlg = new RemoveStationsDialog
                {
                    Owner = Window.GetWindow(Application.Current.MainWindow),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };

                if (dlg.ShowDialog() == true)
                {
                    _exchangeService.RemoveAll();

                    ShowDialog("Successful station deletion", "Delete stations");
                }
            }
            catch (Exception ex)
            {
                string message = $"Some error occurred while removing station list: {ex.Message}";
                Logger.Error(ex, message);

                NLog.LogManager.Flush();

                ShowDialog(message, "Error removing station list");
            }
        }

        private void ExecuteOpenLogs()
        {
            try
            {
                var executing = "explorer.exe";
                var path = LoggerProvider.FullLogPath;
                // Starts explorer with the log path as its argument, so the log location opens in
                // a file window.
                Process.Start(executing, path);
            }
            catch (Exception ex)
            {
                string message = $"Some error occurred while opening log directory: {ex.Message}";
                // Logs a fixed text, while the dialog shows the exception message.
                Logger.Error(ex, "Error open log directory");

                NLog.LogManager.Flush();

                ShowDialog(message, "Error open log directory");
            }
        }

        /// <summary>
        /// Packs message, note and title into one query-style string that DialogParameters splits
        /// into named values. A null note leaves "note=" empty, and the close callback ignores the
        /// dialog result.
        /// </summary>
        private void ShowDialog(string message, string title, string note = null)
        {
            _dialogService.ShowDialog(
                "NotificationDialog",
                new DialogParameters($"message={message}&note={note}&title={title}"),
                _ => { });
        }

        /// <summary>
        /// Follows the same read-on-get, write-on-change pattern as the other settings properties.
        /// </summary>
        public bool NightMode
        {
            get
            {
                AppSettings appSettings = _appSettingsDataRepository.GetData();
                return appSettings.IsNightModeEnabled;
            }
            set
            {
                var appSettings = _appSettingsDataRepository.GetData();
                if (appSettings.IsNightModeEnabled != value)
                {
                    appSettings.IsNightModeEnabled = value;
                    _appSettingsDataRepository.UpdateData(appSettings);
                    RaisePropertyChanged();
                }
            }
        }
    }
}
