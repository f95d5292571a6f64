/*
 * Runs MigrationService against a LiteDB file in a temporary folder. A first run stores the
 * current version and today's install date without a backup, a stored older version leads to a
 * backup in a Backups folder before the version is updated, and a closed database gives an Error
 * result.
 */
using LiteDB;
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.Log;
using MightyViewer.Migration;
using MightyViewer.Persistence;
using Xunit;

namespace MightyViewer.Tests;

public class MigrationTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory().FullName;
    private readonly LiteDatabase _db;
    private readonly MigrationService _service;
    private readonly string _backupsFolder;

    /// <summary>
    /// MigrationBackup gets the database path and the Backups folder, which the upgrade test
    /// searches for the copy.
    /// </summary>
    public MigrationTests()
    {
        var dbPath = Path.Combine(_folder, "MightyViewer.db");
        _db = new LiteDatabase(dbPath);
        _backupsFolder = Path.Combine(_folder, "Backups");
        _service = new MigrationService(new MigrationContext { Database = _db }, new SingleEntryRepository<VersionData>(_db),
            new VersionsInfoProvider(), new MigrationBackup(dbPath, _backupsFolder),
            new LoggerFactory(new SingleEntryRepository<AppSettings>(_db)));
    }

    public void Dispose()
    {
        _db.Dispose();
        Directory.Delete(_folder, true);
    }

    private VersionData StoredVersion => new SingleEntryRepository<VersionData>(_db).GetData();

    [Fact]
    public void FirstRunIsAppliedWithTheInstallDate_TheNextIsAlreadyApplied()
    {
        // Collects each flag the service passes to its log callback; the first run passes true
        // once.
        var forcedLogs = new List<bool>();

        Assert.Equal(MigrationResult.Applied, _service.ApplyMigrations(forcedLogs.Add));
        Assert.Equal(new[] { true }, forcedLogs);
        Assert.Equal(new VersionsInfoProvider().GetVersionsInfo().Current.VersionCompact, StoredVersion.Version);
        Assert.Equal(DateTime.Today, StoredVersion.InstallDate?.Date);
        // A first run has nothing to back up, so no Backups folder is made.
        Assert.False(Directory.Exists(_backupsFolder));

        Assert.Equal(MigrationResult.AlreadyApplied, _service.ApplyMigrations(forcedLogs.Add));
        // The second run adds no entry to the flags.
        Assert.Single(forcedLogs);
    }

    [Fact]
    public void NewerProgramVersionMakesABackupAndIsApplied()
    {
        var installDate = DateTime.Today.AddDays(-3);
        // 0.9.0 is stored as an older version with a date three days back; Checkpoint moves
        // LiteDB's log into the data file before the service runs.
        new SingleEntryRepository<VersionData>(_db).UpdateData(new VersionData { Version = "0.9.0", InstallDate = installDate });
        _db.Checkpoint();

        Assert.Equal(MigrationResult.Applied, _service.ApplyMigrations(_ => { }));

        Assert.Single(Directory.GetFiles(_backupsFolder, "MightyViewer-*.db"));
        Assert.Equal(new VersionsInfoProvider().GetVersionsInfo().Current.VersionCompact, StoredVersion.Version);
        // The install date survives the upgrade, while the version is replaced.
        Assert.Equal(installDate, StoredVersion.InstallDate);
    }

    [Fact]
    public void FailureIsReportedAsError()
    {
        // Disposing the database first makes every access fail, which the service returns as
        // MigrationResult.Error instead of throwing.
        _db.Dispose();

        Assert.Equal(MigrationResult.Error, _service.ApplyMigrations(_ => { }));
    }
}
