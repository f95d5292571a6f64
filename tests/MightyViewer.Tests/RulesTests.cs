/*
 * Checks rules of the storage and logging layers: a SingleEntryRepository keeps its entry cached
 * until a forced read or a reset, ApplicationStateKeeper reloads after a reset and writes back on
 * BackupState, version strings split at the plus, and trace lines pass only when forced or in
 * diagnostic mode.
 */
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.Persistence;
using NLog;
using NLog.Config;
using NLog.Targets;
using Xunit;

namespace MightyViewer.Tests;

public class RulesTests
{
    private readonly TestApp _app = new();

    [Fact]
    public void SingleEntryIsCachedUntilForcedOrReset()
    {
        // A second repository over the same database changes the entry behind the first one's
        // cache.
        var other = new SingleEntryRepository<AppSettings>(_app.Db);
        var cached = _app.Settings.GetData();
        // Repeated reads return the same cached object.
        Assert.Same(cached, _app.Settings.GetData());

        other.UpdateData(new AppSettings { IsNightModeEnabled = true });

        Assert.False(_app.Settings.GetData().IsNightModeEnabled);
        // A forced read goes to the database again and sees the other repository's change.
        Assert.True(_app.Settings.GetData(forced: true).IsNightModeEnabled);
        other.UpdateData(new AppSettings());
        _app.Settings.ResetCache();
        Assert.False(_app.Settings.GetData().IsNightModeEnabled);
    }

    [Fact]
    public void StateKeeperReloadsAfterReset()
    {
        var repository = new SingleEntryRepository<ApplicationState>(_app.Db);
        var keeper = new ApplicationStateKeeper(repository);
        keeper.StartKeeper();
        // The in-memory state becomes 500 while the stored entry becomes 200; the keeper keeps
        // showing 500 until ResetCache.
        keeper.CurrentState.Scale = 500;
        repository.UpdateData(new ApplicationState { Scale = 200 });

        Assert.Equal(500, keeper.CurrentState.Scale);
        keeper.ResetCache();
        Assert.Equal(200, keeper.CurrentState.Scale);
        keeper.CurrentState.Scale = 640;
        keeper.BackupState();
        // BackupState writes the current in-memory state, 640, back to the repository.
        Assert.Equal(640, repository.GetData(forced: true).Scale);
    }

    [Theory]
    [InlineData("1.2.3+4f2a9c", "1.2.3", "4f2a9c")]
    [InlineData("1.2.3", "1.2.3", "")]
    public void VersionStringIsSplitAtThePlus(string raw, string compact, string commit)
    {
        var info = VersionInfo.Parse(raw);

        Assert.Equal((raw, compact, commit), (info.RawVersion, info.VersionCompact, info.Commit));
    }

    [Fact]
    public void TraceLinesAreWrittenOnlyInDiagnosticModeOrWhenForced()
    {
        var target = new MemoryTarget { Layout = "${logger}|${message}" };
        var configuration = new LoggingConfiguration();
        configuration.AddRuleForAllLevels(target);
        // NLog's configuration is global, so a memory target takes all levels and only lines from
        // this test's logger are compared.
        LogManager.Configuration = configuration;
        var logger = _app.Logs.GetLogger("TraceRuleTest");

        logger.Trace("hidden");
        logger.Trace("forced", forcedLog: true);
        // Diagnostic mode is turned on by changing the cached settings object in place, with no
        // save, and the next trace line is written.
        _app.Settings.GetData().IsDiagnosticModeEnabled = true;
        logger.Trace("diagnostic");

        Assert.Equal(new[] { "TraceRuleTest|forced", "TraceRuleTest|diagnostic" },
            target.Logs.Where(line => line.StartsWith("TraceRuleTest|")));
    }
}
