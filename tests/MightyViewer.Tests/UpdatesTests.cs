/*
 * Runs the updates provider against a manifest served over HTTP on the loopback address, checking
 * each status it can report and the message the about section shows. The constructor picks a free
 * port and points the UpdatesUrl setting at it. The listener only starts when a test calls Serve,
 * so a test that never serves finds nothing listening. Dispose closes the listener, which also
 * ends the serving loop.
 */
using System.Net;
using System.Net.Sockets;
using MightyViewer.Data.State;
using MightyViewer.Updates;
using MightyViewer.ViewModels.Settings;
using Xunit;

namespace MightyViewer.Tests;

/// <summary>
/// The manifest is served by a listener on this machine; the UpdatesUrl setting points at it.
/// </summary>
public class UpdatesTests : IDisposable
{
    private readonly TestApp _app = new();
    private readonly HttpListener _listener = new();
    private readonly string _url;
    private string _manifest;

    public UpdatesTests()
    {
        // Binding port 0 lets the system choose a free port; the probe is stopped at once so the
        // HttpListener can take that port later.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        _url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        _app.Settings.GetData().UpdatingData.UpdatesUrl = _url + "manifest.json";
    }

    public void Dispose() => _listener.Close();

    private void Serve(string manifest)
    {
        _manifest = manifest;
        _listener.Prefixes.Add(_url);
        _listener.Start();
        // Every request, whatever its path, is answered with the manifest text held at that
        // moment.
        Task.Run(async () =>
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                var body = System.Text.Encoding.UTF8.GetBytes(_manifest);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
    }

    /// <summary>
    /// Serving this compact version string makes the manifest match the running version exactly.
    /// </summary>
    private static string CurrentVersion => new VersionsInfoProvider().GetVersionsInfo().Current.VersionCompact;

    private Task<UpdatesResult> Check(bool force = true) =>
        new UpdatesProvider(_app.Settings, new VersionsInfoProvider()).GetUpdatesInfo(force);

    [Fact]
    public async Task NewerManifestHasUpdatesWithItsName()
    {
        Serve("{\"Version\":\"99.0.0\",\"Name\":\"MightyViewer 99\"}");

        var result = await Check();

        Assert.Equal(UpdatesResultStatus.HasUpdates, result.Status);
        Assert.Equal("MightyViewer 99", result.NextVersionInfo.PrintableName);
    }

    [Fact]
    public async Task SameVersionHasNoUpdates()
    {
        Serve($"{{\"Version\":\"{CurrentVersion}\",\"Name\":\"same\"}}");

        Assert.Equal(UpdatesResultStatus.NoUpdates, (await Check()).Status);
    }

    [Fact]
    public async Task NothingListeningGivesNoData()
    {
        Assert.Equal(UpdatesResultStatus.NoData, (await Check()).Status);
    }

    [Fact]
    public async Task UnreadableManifestIsAnError()
    {
        Serve("<html>not a manifest</html>");

        Assert.Equal(UpdatesResultStatus.Error, (await Check()).Status);
    }

    [Fact]
    public async Task WithoutForceNothingIsAskedWhileAutomaticChecksAreOff()
    {
        Serve("{\"Version\":\"99.0.0\",\"Name\":\"MightyViewer 99\"}");
        _app.Settings.GetData().UpdatingData.IsAutoCheckEnabled = false;

        // With automatic checks off, an unforced check gives NoData although the server would
        // report a newer version; forcing it asks the server.
        Assert.Equal(UpdatesResultStatus.NoData, (await Check(force: false)).Status);
        Assert.Equal(UpdatesResultStatus.HasUpdates, (await Check(force: true)).Status);
    }

    [Fact]
    public async Task AboutSectionTellsOfTheNewVersion()
    {
        Serve("{\"Version\":\"99.0.0\",\"Name\":\"MightyViewer 99\"}");
        var about = new AboutSectionViewModel(new VersionsInfoProvider(),
            new UpdatesProvider(_app.Settings, new VersionsInfoProvider()), new RecordingRegionManager());

        about.CheckUpdatesCommand.Execute(null);
        // The check may finish after Execute returns, so the test polls up to 100 times at 50 ms,
        // about five seconds, for the download link.
        for (var i = 0; i < 100 && !about.ShowDownloadLink; i++) await Task.Delay(50);

        // The expected text ends with a space.
        Assert.Equal("New version (MightyViewer 99) is available. ", about.UpdatesStatus);
        Assert.True(about.ShowDownloadLink);
    }
}
