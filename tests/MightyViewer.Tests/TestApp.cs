using LiteDB;
using MightyViewer.Data;
using MightyViewer.Log;
using MightyViewer.Persistence;
using MightyViewer.Services;
using Prism.Regions;

namespace MightyViewer.Tests;

/// <summary>
/// The program's parts joined as App joins them, over a database in memory.
/// </summary>
internal class TestApp
{
    public ILiteDatabase Db { get; } = new LiteDatabase(":memory:");

    public TestApp()
    {
        Settings = new SingleEntryRepository<AppSettings>(Db);
        Logs = new LoggerFactory(Settings);
        Groups = new GroupService(new GroupRepository(Db), Logs);
        Stations = new StationsService(new StationsRepository(Db), Logs);
    }

    public SingleEntryRepository<AppSettings> Settings { get; }
    public LoggerFactory Logs { get; }
    public GroupService Groups { get; }
    public StationsService Stations { get; }

    /// <summary>
    /// What is stored, read back with a new repository.
    /// </summary>
    public List<Station> StoredStations => new StationsRepository(Db).GetAll();

    public List<Group> StoredGroups => new GroupRepository(Db).GetAll().ToList();
}

/// <summary>
/// Stands for the region manager's navigation, which needs WPF: it records each request.
/// </summary>
internal class RecordingRegionManager : IRegionManager
{
    public List<(string Region, string Target, NavigationParameters Parameters)> Requests { get; } = new();

    public IRegionCollection Regions => null;

    public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters = null) =>
        Requests.Add((regionName, target, navigationParameters));

    public void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters) =>
        Requests.Add((regionName, target.OriginalString, navigationParameters));
}
