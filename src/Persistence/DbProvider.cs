using System.IO;
using LiteDB;

namespace MightyViewer.Persistence
{
    /// <summary>
    /// Holds the one database of the program, opened on first use.
    /// </summary>
    public static class DbProvider
    {
        private static ILiteDatabase _database;

        public static string AppDataFolder { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "MightyViewer");

        public static string DbPath { get; } = Path.Combine(AppDataFolder, "MightyViewer.db");

        /// <summary>
        /// The shared connection mode leaves the file open to other readers, so that a backup can
        /// copy it while the program runs.
        /// </summary>
        public static ILiteDatabase Get()
        {
            if (_database != null) return _database;
            Directory.CreateDirectory(AppDataFolder);
            return _database = new LiteDatabase(new ConnectionString { Filename = DbPath, Connection = ConnectionType.Shared });
        }
    }
}
