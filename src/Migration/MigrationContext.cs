/*
 * Carries the open database to the migration, together with the outcomes a migration run can
 * report.
 */
using LiteDB;

namespace MightyViewer.Migration
{
    public class MigrationContext
    {
        public ILiteDatabase Database { get; set; }
    }

    public enum MigrationResult
    {
        AlreadyApplied,
        Applied,
        Error
    }
}
