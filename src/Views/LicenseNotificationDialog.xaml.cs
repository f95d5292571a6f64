/*
 * Shows a license notice window that closes either from its close button or when the view model
 * set as its DataContext raises RequestClose.
 */
using System.Windows;
using System.Windows.Controls;
using MightyViewer.ViewModels;

namespace MightyViewer.Views;

public partial class LicenseNotificationDialog
{
    public LicenseNotificationDialog()
    {
        InitializeComponent();
        ((LicenseNotificationDialogViewModel)DataContext).RequestClose += Close;
    }

    private void OnCloseNotification(object sender, RoutedEventArgs e)
    {
        Close();
    }
}
