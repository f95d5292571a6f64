/*
 * Backs the About page of the settings side panel. Version and commit text are read once from the
 * versions provider, and the site, support and download addresses are built from the compact
 * version. Its commands open a page through the shell, compose a support email, go to the common
 * settings section and run an update check. The update check drives UpdatesStatus and
 * ShowDownloadLink, and setting UpdatesStatus also toggles ShowUpdatesStatus. When opening a
 * browser or mail client fails, the error is logged, flushed and shown in a message box.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using GlavSoft.UI.WPF.MVVM;
using MightyViewer.Data.State;
using MightyViewer.Properties;
using MightyViewer.Services;
using MightyViewer.Updates;
using NLog;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;

namespace MightyViewer.ViewModels.Settings;

public class AboutSectionViewModel : BindableBase, ISideSectionViewModel
{
    private bool _showUpdatesStatus;
    private string _updatesStatus;
    private bool _showDownloadLink;

    private readonly IUpdatesProvider _updatesProvider;

    private readonly AppVersionsInfo _versionsInfo;
    private static readonly ILogger Logger = LogManager.GetLogger(nameof(AboutSectionViewModel));

    public AboutSectionViewModel(IVersionsInfoProvider versionsInfoProvider, IUpdatesProvider updatesProvider, IRegionManager regionManager)
    {
        _updatesProvider = updatesProvider;
        // The page address comes in as the command parameter, so each bound control picks which of
        // the URL properties it opens.
        GoToSiteCommand = new DelegateCommand<string>(GoToSite);
        MailToSupportCommand = new DelegateCommand(MailToSupport);
        CheckUpdatesCommand = new DelegateCommand(CheckUpdatesAsync);
        // Navigates the ShellTabs region to the settings view and passes "Common Settings" as
        // SectionName, which selects that section there.
        GoToCommonSection = Helper.CreateNavigateCommand(regionManager, "ShellTabs", new Uri("SettingsRegion", UriKind.Relative),
                                                         new NavigationParameters
                                                         {
                                                             { "SectionName", "Common Settings" },
                                                         });

        // Version data is read once, so VersionCompact and Commit stay fixed for the life of the
        // view model, and the URL properties below depend only on VersionCompact.
        _versionsInfo = versionsInfoProvider.GetVersionsInfo();
        VersionCompact = _versionsInfo.Current.VersionCompact;
        Commit = _versionsInfo.Current.Commit;
    }

    public ICommand GoToSiteCommand { get; }
    public ICommand MailToSupportCommand { get; }
    public ICommand GoToCommonSection { get; }

    public string Title => "About MightyViewer";
    public string DisplayedTitle => Title;
    public string IconResourceKey => "AboutSectionIcon";
    /// <summary>
    /// The query string tags the source page and the compact version the request came from.
    /// </summary>
    public string SiteUrl => $"https://product-site.example?mvasrc=about&mvaver={VersionCompact}";
    public string SupportUrl => $"https://product-site.example/support/?mvasrc=about&mvaver={VersionCompact}";
    public string DownloadUrl => $"https://product-site.example/update/?mvasrc=about&mvaver={VersionCompact}";
    public string Copyright => MightyViewer.Properties.Resources.Copyright;
    public ICommand CheckUpdatesCommand { get; }
    public string VersionCompact { get; }
    public string Commit { get; }


    public bool IsTall => true;
    public bool IsHide => false;
    public bool ShowUpdatesStatus
    {
        get => _showUpdatesStatus;
        set => SetProperty(ref _showUpdatesStatus, value);
    }
    public string UpdatesStatus
    {
        get => _updatesStatus;
        set
        {
            SetProperty(ref _updatesStatus, value);
            // Runs on every assignment, even an unchanged one. "Checking for updates..." shows the
            // status, while null or blank text hides it.
            ShowUpdatesStatus = !string.IsNullOrWhiteSpace(value);
        }
    }

    public bool ShowDownloadLink
    {
        get => _showDownloadLink;
        set => SetProperty(ref _showDownloadLink, value);
    }

    private void GoToSite(string url)
    {
        try
        {
            // UseShellExecute hands the address to the operating system's default handler instead
            // of treating it as an executable path.
            Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
        }
        catch (Exception e)
        {
            var error = $"Error opening project page in browser: {e.Message}";
            Logger.Error(e, error);
            // Flushed before the modal box, which blocks until dismissed, so the error reaches the
            // log targets first.
            LogManager.Flush();
            MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void MailToSupport()
    {
        const string email = "support@product-site.example";
        const string subject = "MightyViewer application support";
        try
        {
            // Carries both the compact and the raw version, so support sees the exact build.
            var body = "Please describe your issue here, give your license s/n if possible." +
                       "\n\n" +
                       "---------------------------------------\n" +
                       $"Send from MightyViewer application version: {VersionCompact} / {_versionsInfo.Current.RawVersion}";

            // The whole mailto string is escaped in one pass. Spaces and line breaks in the
            // subject and body get percent-encoded, while the reserved separators "?", "&" and "="
            // stay as written.
            var mailTo = Uri.EscapeUriString($"mailto:{email}?Subject={subject}&Body={body}");

            Process.Start(new ProcessStartInfo(mailTo) { UseShellExecute = true });
        }
        catch (Exception e)
        {
            var error = $"Error sending support email: {e.Message}";
            Logger.Error(e,error);
            LogManager.Flush();
            MessageBox.Show(error, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private async void CheckUpdatesAsync()
    {
        // Hidden first so a link from an earlier HasUpdates result doesn't stay on screen during a
        // new check.
        ShowDownloadLink = false;

        UpdatesStatus = "Checking for updates...";
        Logger.Info(UpdatesStatus);

        var updatesResult = await _updatesProvider.GetUpdatesInfo(true);

        // A status outside these four cases leaves "Checking for updates..." shown and the link
        // hidden.
        switch (updatesResult.Status)
        {
            case UpdatesResultStatus.Error:
                Logger.Error($"Error checking updates. UpdatesResult: {updatesResult}");
                UpdatesStatus = "Error checking updates. ";
                break;
            case UpdatesResultStatus.NoData:
                Logger.Warn($"Checking updates: No data on the server or it is not available. UpdatesResult: {updatesResult}");
                UpdatesStatus = "No data on the server or it is not available. ";
                break;
            case UpdatesResultStatus.NoUpdates:
                UpdatesStatus = $"The current version is up-to-date.";
                break;
            case UpdatesResultStatus.HasUpdates:
                // If NextVersionInfo is null, the name interpolates as empty, giving "New version
                // () is available. ".
                UpdatesStatus = $"New version ({updatesResult.NextVersionInfo?.PrintableName}) is available. ";
                ShowDownloadLink = true;
                break;
        }
    }
}
