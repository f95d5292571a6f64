using System.Windows;

namespace MightyViewer.Dialogs;

/// <summary>
/// Asks to confirm turning on diagnostic mode; OK gives DialogResult true.
/// </summary>
public partial class DiagnosticModeDialog
{
    public DiagnosticModeDialog()
    {
        InitializeComponent();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        DialogResult = true;
    }
}
