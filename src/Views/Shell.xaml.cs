/*
 * Main window that, once loaded, may remind trial users about their license, and that navigates
 * its tab region to the desktops view when its template is applied.
 */
using System;
using System.Windows;
using Prism.Regions;
using GlavSoft.UI.WPF.Controls;
using MightyViewer.ViewModels;
using NLog;
using Prism.Common;

namespace MightyViewer.Views;

public partial class Shell : ShellBase
{
    private static readonly ILogger Logger = LogManager.GetLogger("Shell");
    private readonly License.ILicenseService _licenseService;
    public Shell(License.ILicenseService licenseService)
    {
        ExecuteInitializeComponent();
        _licenseService = licenseService;
        Loaded += OnLoad;
    }

    private void ExecuteInitializeComponent()
    {
        try
        {
            InitializeComponent();
        }
        catch (Exception e)
        {
            Logger.Error(e, "Error initialize Shell");
            throw;
        }
    }

    private void OnLoad(object sender, RoutedEventArgs e)
    {
        var licInfo = _licenseService.LicenseInfo;

        if (!licInfo.IsInTrial)
        {
            return;
        }

        // TimeSpan.Days truncates toward zero: with 27.9 days left it gives 27, and 12 hours past
        // the end still gives 0, so the notice can still show.
        var daysLeft = licInfo.TrialPeriodEnd - DateTime.Now;
        
        // Outside 0 to 27 whole days, meaning a trial that ended a day or more ago or one still
        // far from its end, no notice appears.
        if (daysLeft.Days < 0 || daysLeft.Days > 27)
        {
            return;
        }

        if (daysLeft.Days > 10)
        {
            // Next(1, 3) returns 1 or 2, so with 11 to 27 days left the notice appears on about
            // half of loads; with 10 or fewer it always appears.
            if (new Random().Next(1, 3) == 2)
            {
                var dialog = new LicenseNotificationDialog();
                dialog.ShowDialog();
            }
        }
        else
        {
            var dialog = new LicenseNotificationDialog();
            dialog.ShowDialog();
        }
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        // The null checks skip navigation when the ShellTabs region or its region manager is not
        // available yet.
        RegionManager.GetObservableRegion(ShellTabs).Value?.RegionManager?.RequestNavigate("ShellTabs", "DesktopsRegion");
    }
}
