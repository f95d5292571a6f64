/*
 * Runs the database migration when the stored version differs from the running program's compact
 * version. It backs up an existing database and makes sure the stations and groups collections
 * have their indexes. It then stores the new version and, if none is set yet, the install date.
 * Any exception is logged and returned as Error rather than thrown.
 */
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.Log;
using MightyViewer.Persistence;

namespace MightyViewer.Migration
{
    public interface IMigrationService
    {
        MigrationResult ApplyMigrations(Action<bool> appStateLog);
    }

    /// <summary>
    /// Brings the database to the running version once per version: the stored VersionData says
    /// which version migrated last.
    /// </summary>
    public class MigrationService : IMigrationService
    {
        private readonly MigrationContext _context;
        private readonly ISingleEntryRepository<VersionData> _versionRepository;
        private readonly IVersionsInfoProvider _versionsInfoProvider;
        private readonly IMigrationBackup _backup;
        private readonly IAppLogger _localLogger;

        public MigrationService(MigrationContext context, ISingleEntryRepository<VersionData> versionRepository,
            IVersionsInfoProvider versionsInfoProvider, IMigrationBackup backup, ILoggerFactory loggerFactory)
        {
            _context = context;
            _versionRepository = versionRepository;
            _versionsInfoProvider = versionsInfoProvider;
            _backup = backup;
            _localLogger = loggerFactory.GetLogger(nameof(MigrationService));
        }

        public MigrationResult ApplyMigrations(Action<bool> appStateLog)
        {
            try
            {
                var currentVersion = _versionsInfoProvider.GetVersionsInfo().Current.VersionCompact;
                // A forced read, so the decision uses what is stored and not an instance cached
                // earlier in the repository.
                var versionData = _versionRepository.GetData(true);
                if (versionData.Version == currentVersion)
                {
                    return MigrationResult.AlreadyApplied;
                }

                _localLogger.Info($"Migrating the database from version '{versionData.Version}' to '{currentVersion}'");
                // The callback hears of a migration only when one actually runs, because an
                // up-to-date database has already returned.
                appStateLog?.Invoke(true);
                // A first run has no stored version and nothing to back up.
                if (versionData.Version != null)
                {
                    // The result is not checked: a failed backup is logged inside MigrationBackup,
                    // and the migration carries on.
                    _backup.CreateBackupDatabase();
                }

                // EnsureIndex creates the index when it is missing and leaves an existing one in
                // place, so repeating these steps does no harm.
                _context.Database.GetCollection<Station>(StationsRepository.CollectionName).EnsureIndex(s => s.GroupId);
                _context.Database.GetCollection<Group>(GroupRepository.CollectionName).EnsureIndex(g => g.Name);

                // The new version is written last, so a failure in an earlier step leaves the old
                // version stored and the migration runs again on the next start.
                versionData.Version = currentVersion;
                versionData.InstallDate ??= DateTime.Now;
                _versionRepository.UpdateData(versionData);
                return MigrationResult.Applied;
            }
            catch (Exception e)
            {
                _localLogger.Error($"Migration failed: {e.Message}", e);
                return MigrationResult.Error;
            }
        }
    }
}
