/*
 * Checks the exchange service: exporting stations and groups to JSON and importing them into a
 * fresh app, turning a .vnc file into a station, and removing all stations. Each test gets its own
 * temporary folder, deleted with its contents on Dispose.
 */
using MightyViewer.Data;
using MightyViewer.Services;
using Xunit;

namespace MightyViewer.Tests;

public class ExchangeTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so every test writes into its own folder, which
    /// Dispose deletes recursively.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public void ExportLeavesPasswordsOut_ImportMakesStationsAndGroups()
    {
        var source = new TestApp();
        source.Groups.CreateGroup("Office");
        // Only Desk is put in the group, so the import must restore that link and leave Loose
        // ungrouped.
        source.Stations.AddStation(new Station { DisplayName = "Desk", Host = "localhost", Port = 1, Password = "secret", GroupId = source.StoredGroups[0].Id });
        source.Stations.AddStation(new Station { DisplayName = "Loose", Host = "localhost", Port = 2, Password = "secret" });

        // With false, the exported JSON is checked to hold no password text.
        var json = new ExchangeService(source.Stations, source.Groups).Export(false);
        Assert.DoesNotContain("secret", json);

        // A second TestApp is an empty target, so the group id compared below is the one the
        // target assigns, not the source's.
        var target = new TestApp();
        new ExchangeService(target.Stations, target.Groups).Import(json);

        var office = Assert.Single(target.StoredGroups);
        Assert.Equal("Office", office.Name);
        // Ordering by port, 1 then 2, gives a fixed order for comparing names and group ids.
        var stations = target.StoredStations.OrderBy(s => s.Port).ToList();
        Assert.Equal(new[] { "Desk", "Loose" }, stations.Select(s => s.DisplayName));
        Assert.Equal(new int?[] { office.Id, null }, stations.Select(s => s.GroupId));
        Assert.All(stations, s => Assert.Null(s.Password));
    }

    [Fact]
    public void VncFileBecomesAStation_RemoveAllEmptiesTheList()
    {
        var app = new TestApp();
        var exchange = new ExchangeService(app.Stations, app.Groups);
        var path = Path.Combine(_folder, "Lab PC.vnc");
        // The port=1 under [options] must not override the [connection] port, so 5901 is expected;
        // the file name without its extension, Lab PC, becomes the display name and the password
        // line is not kept.
        File.WriteAllLines(path, new[] { "[connection]", "host=localhost", "port=5901", "password=0011223344556677", "[options]", "port=1" });

        exchange.ImportVNC(path);

        var station = Assert.Single(app.StoredStations);
        Assert.Equal(("Lab PC", "localhost", 5901, null), (station.DisplayName, station.Host, station.Port, station.Password));

        exchange.RemoveAll();
        Assert.Empty(app.StoredStations);
    }

    [Fact]
    public void VncFileWithoutHostIsRefused()
    {
        var app = new TestApp();
        var path = Path.Combine(_folder, "empty.vnc");
        // host appears only under [options], so the file has no connection host; the import throws
        // InvalidDataException and stores nothing.
        File.WriteAllLines(path, new[] { "[options]", "host=localhost" });

        Assert.Throws<InvalidDataException>(() => new ExchangeService(app.Stations, app.Groups).ImportVNC(path));
        Assert.Empty(app.StoredStations);
    }
}
