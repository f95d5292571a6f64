/*
 * Checks navigation: SafeRegionManager sends a desktops request to a stub view when the stored
 * install date is 31 days old while the settings region still opens, monitoring tiles send edit
 * and open requests with their parameters, and the stations and settings screens pick the section
 * named in the parameters. RecordingRegionManager keeps each request so its region, target and
 * parameters can be compared, and TestApp's database backs the license service.
 */
using System.Net;
using System.Net.Sockets;
using GlavSoft.RemoteCoreSDK.Viewer.Data;
using GlavSoft.UI.WPF.MVVM;
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.License;
using MightyViewer.Persistence;
using MightyViewer.Services;
using MightyViewer.Updates;
using MightyViewer.ViewModels;
using MightyViewer.ViewModels.DesktopsList;
using MightyViewer.ViewModels.Settings;
using Prism.Regions;
using Xunit;

namespace MightyViewer.Tests;

public class NavigationTests
{
    private readonly TestApp _app = new();
    private readonly RecordingRegionManager _regionManager = new();

    private SafeRegionManager CreateSafeRegionManager(DateTime installDate)
    {
        // Only the install date is stored; the license service is built on the same VersionData
        // repository.
        new SingleEntryRepository<VersionData>(_app.Db).UpdateData(new VersionData { InstallDate = installDate });
        return new SafeRegionManager(_regionManager, CreateLicenseService(), _app.Logs);
    }

    [Fact]
    public void WhileRestrictedNavigationGoesToTheStubButSettingsStayOpen()
    {
        // An install date 31 days back makes navigation restricted; both the string and the Uri
        // overloads are tried.
        var safe = CreateSafeRegionManager(DateTime.Now.AddDays(-31));

        safe.RequestNavigate("ShellTabs", "DesktopsRegion");
        safe.RequestNavigate("ShellTabs", new Uri("SettingsRegion", UriKind.Relative), null);

        // Only the desktops request is redirected to NotRegisteredStubView; the settings target
        // passes unchanged.
        Assert.Equal(new[] { "NotRegisteredStubView", "SettingsRegion" }, _regionManager.Requests.Select(r => r.Target));
    }

    [Fact]
    public void InTrialNavigationPassesOn()
    {
        // With an install date of now the request reaches the inner manager with region and target
        // as given.
        CreateSafeRegionManager(DateTime.Now).RequestNavigate("ShellTabs", "DesktopsRegion");

        Assert.Equal(("ShellTabs", "DesktopsRegion"), (_regionManager.Requests[0].Region, _regionManager.Requests[0].Target));
    }

    [Fact]
    public void TileEditOpensTheStationInStationsManagement()
    {
        _app.Stations.AddStation(new Station { DisplayName = "Desk", Host = "localhost", Port = 1, Enabled = false });
        _app.Stations.TryGetStation(_app.StoredStations[0].Id, out var model);
        var tile = new MonitoringScreenViewModel(model, _app.Logs);
        // The tile publishes requests instead of navigating; the subscriber runs each request's
        // callback against the recording manager.
        tile.CommandRequests.Subscribe(request => request.NavigationCallback(_regionManager));

        tile.EditStationCommand.Execute(null);

        var (region, target, parameters) = Assert.Single(_regionManager.Requests);
        Assert.Equal(("ShellTabs", "StationsManagement", "EditStation"), (region, target, parameters.GetValue<string>("SectionName")));
        // The station object itself is passed, not a copy or an id.
        Assert.Same(model.Data, parameters["Station"]);

        var stations = new StationsViewModel(_app.Stations, _app.Groups);
        var management = new StationsManagementViewModel(new IStationsTabSection[] { new GroupsViewModel(_app.Groups), stations });
        // Feeding the recorded target and parameters to the management screen checks that both
        // ends agree: the stations section is selected and opens the edit form.
        management.OnNavigatedTo(new NavigationContext(null, new Uri(target, UriKind.Relative), parameters));
        Assert.Same(stations, management.SelectedSection);
        Assert.Equal("Desk", Assert.IsType<EditStationViewModel>(stations.Current).DisplayName);
    }

    [Fact]
    public async Task TileOpenShowsTheRemoteScreenOnceConnected()
    {
        // Port 0 lets the OS pick a free port; the listener only has to be listening for the
        // tile's connection to succeed.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        _app.Stations.AddStation(new Station { Host = "localhost", Port = ((IPEndPoint)listener.LocalEndpoint).Port });
        _app.Stations.TryGetStation(_app.StoredStations[0].Id, out var model);
        var tile = new MonitoringScreenViewModel(model, _app.Logs);
        tile.CommandRequests.Subscribe(request => request.NavigationCallback(_regionManager));

        // Polls every 50 ms for at most 100 tries, about 5 seconds, until the tile reports
        // ConnectionEstablished.
        for (var i = 0; i < 100 && tile.ConnectionState != ViewerState.ConnectionEstablished; i++) await Task.Delay(50);
        listener.Stop();

        Assert.True(tile.ShowRemoteScreenCommand.CanExecute(true));
        tile.ShowRemoteScreenCommand.Execute(true);
        var (region, target, parameters) = Assert.Single(_regionManager.Requests);
        Assert.Equal(("ShellTabs", "RemoteScreenView"), (region, target));
        // The command's argument true comes back as the Fullscreen parameter, next to the
        // station's id.
        Assert.Equal((model.Id, true), (parameters.GetValue<int>("StationId"), parameters.GetValue<bool?>("Fullscreen")));
    }

    [Fact]
    public void TileCannotOpenWhileNotConnected()
    {
        _app.Stations.AddStation(new Station { Host = "localhost", Port = 1, Enabled = false });
        _app.Stations.TryGetStation(_app.StoredStations[0].Id, out var model);

        // A disabled station on port 1 is not connected, so opening is refused.
        Assert.False(new MonitoringScreenViewModel(model, _app.Logs).ShowRemoteScreenCommand.CanExecute(null));
    }

    [Fact]
    public void SettingsScreenSelectsTheNamedSection()
    {
        var versions = new VersionsInfoProvider();
        var licenseKey = new LicenseKeySectionViewModel(CreateLicenseService(), null, versions);
        var about = new AboutSectionViewModel(versions, new UpdatesProvider(_app.Settings, versions), _regionManager);
        // The connection section is left out of Sections, and the remaining two keep their given
        // order.
        var settings = new SettingsViewModel(new ISideSectionViewModel[] { about, new ConnectionSectionViewModel(), licenseKey });
        Assert.Equal(new ISideSectionViewModel[] { about, licenseKey }, settings.Sections);

        // The SectionName value License Key selects the license section.
        settings.OnNavigatedTo(new NavigationContext(null, new Uri("SettingsRegion", UriKind.Relative),
            new NavigationParameters { { "SectionName", "License Key" } }));

        Assert.Same(licenseKey, settings.SelectedSection);
    }

    /// <summary>
    /// Built on the test database, so the install date written in CreateSafeRegionManager applies
    /// to it.
    /// </summary>
    private ILicenseService CreateLicenseService() =>
        new LicenseService(new SingleEntryRepository<VersionData>(_app.Db), new SingleEntryRepository<LicenseString>(_app.Db), _app.Logs);
}
