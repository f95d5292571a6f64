/*
 * Copies the database file into a backups folder before a migration changes it. The parameterless
 * constructor uses the program's database path and data folder, and the internal constructor takes
 * any two paths.
 */
using System.IO;
using MightyViewer.Persistence;

namespace MightyViewer.Migration
{
    public interface IMigrationBackup
    {
        string BackupsFolderPath { get; }

        bool CreateBackupDatabase();
    }

    public class MigrationBackup : IMigrationBackup
    {
        private static readonly NLog.ILogger Logger = NLog.LogManager.GetLogger(nameof(MigrationBackup));
        private readonly string _databasePath;

        public MigrationBackup() : this(DbProvider.DbPath, Path.Combine(DbProvider.AppDataFolder, "Backups"))
        {
        }

        internal MigrationBackup(string databasePath, string backupsFolderPath)
        {
            _databasePath = databasePath;
            BackupsFolderPath = backupsFolderPath;
        }

        public string BackupsFolderPath { get; }

        /// <summary>
        /// Copies the database file under a time-stamped name; says whether a copy was made.
        /// </summary>
        public bool CreateBackupDatabase()
        {
            try
            {
                // A missing database means there is nothing to back up, so this is reported as
                // false rather than raised as an error.
                if (!File.Exists(_databasePath)) return false;
                Directory.CreateDirectory(BackupsFolderPath);
                // For example, MightyViewer.db is copied as MightyViewer-yyyyMMdd-HHmmss-fff.db
                // with the current time filled in. File.Copy without overwrite throws if that name
                // already exists, and the catch turns that into false.
                var name = $"{Path.GetFileNameWithoutExtension(_databasePath)}-{DateTime.Now:yyyyMMdd-HHmmss-fff}.db";
                File.Copy(_databasePath, Path.Combine(BackupsFolderPath, name));
                return true;
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error creating the database backup");
                return false;
            }
        }
    }
}
