/*
 * Shows the settings view and puts a confirmation dialog in front of the common section's
 * diagnostic mode. The constructor finds the CommonSettingsSectionViewModel among the sections in
 * DataContext and gives it ShowDiagnosticModeDialog as its DiagnosticModeChecked handler. A click
 * on a checked diagnostic box runs that section's command, passing the box as the parameter.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using NLog;
using GlavSoft.UI.WPF;
using GlavSoft.UI.WPF.Controls;
using GlavSoft.UI.WPF.MVVM;
using MightyViewer.ViewModels;
using MightyViewer.ViewModels.Settings;

namespace MightyViewer.Views;

/// <summary>
/// Interaction logic for Settings.xaml
/// </summary>
public partial class Settings
{
    private static readonly ILogger Logger = LogManager.GetLogger("Settings");
    /// <summary>
    /// Set only once the user accepts; after that, checking diagnostic mode no longer asks.
    /// </summary>
    private bool _isShownAttentionMsg;
    public Settings()
    {
        ExecuteInitializeComponent();
        
        // If DataContext is not yet a SettingsViewModel, or it has no common section, no handler
        // is attached and the dialog never appears.
        if (DataContext is SettingsViewModel settingsViewModel && settingsViewModel.Sections.FirstOrDefault(model => model is CommonSettingsSectionViewModel) is CommonSettingsSectionViewModel vm)
        {
            vm.DiagnosticModeChecked += ShowDiagnosticModeDialog;
        }
    }

    private void ExecuteInitializeComponent()
    {
        try
        {
            InitializeComponent();
        }
        catch (System.Exception e)
        {
            Logger.Error(e, "Error initialize Settings");
            throw;
        }
    }

    private bool ShowDiagnosticModeDialog()
    {
        if (!_isShownAttentionMsg)
        {
            var dialog = new MightyViewer.Dialogs.DiagnosticModeDialog()
            {
                Owner = Window.GetWindow(this),
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Only a true result counts as acceptance; closing or cancelling returns false, so the
            // user is asked again next time.
            _isShownAttentionMsg = dialog.ShowDialog() == true;
            return _isShownAttentionMsg;
        }
        return true;
    }

    // Click comes before Command, so a box just checked is confirmed first and may be unchecked.
    private void OnDiagnosticClick(object sender, RoutedEventArgs e)
    {
        if (sender is CheckBox { IsChecked: true, DataContext: CommonSettingsSectionViewModel vm } cb) vm.DiagnosticCheckedCommand.Execute(cb);
    }
}
