/*
 * Builds the NotRegisteredStubView control from its XAML; a load failure is logged under the
 * control's name and then rethrown to the caller.
 */
using MightyViewer.ViewModels;
using NLog;
using System;
using System.Windows.Controls;

namespace MightyViewer.Views;

/// <summary>
/// Interaction logic for NotRegisteredStubView.xaml
/// </summary>
public partial class NotRegisteredStubView : UserControl
{
    private static readonly ILogger Logger = LogManager.GetLogger("NotRegisteredStubView");
    public NotRegisteredStubView()
    {
        ExecuteInitializeComponent();
    }

    private void ExecuteInitializeComponent()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error initialize NotRegisteredStubView");
            throw;
        }
    }
}
