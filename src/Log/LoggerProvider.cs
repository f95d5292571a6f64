/*
 * Builds the NLog configuration that writes log files to a Logs folder under the application data
 * folder.
 */
using System.IO;
using MightyViewer.Persistence;
using NLog.Config;
using NLog.Targets;

namespace MightyViewer.Log
{
    public static class LoggerProvider
    {
        public static string FullLogPath { get; } = Path.Combine(DbProvider.AppDataFolder, "Logs");

        /// <summary>
        /// One file a day in the logs folder, all levels.
        /// </summary>
        public static LoggingConfiguration GetDefaultConfiguration()
        {
            var configuration = new LoggingConfiguration();
            // The ${shortdate} part of the file name makes NLog start a new file each day. The
            // layout puts the time, level, logger name, message and exception text on one line.
            var file = new FileTarget("file")
            {
                FileName = Path.Combine(FullLogPath, "MightyViewer-${shortdate}.log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}"
            };
            configuration.AddRuleForAllLevels(file);
            return configuration;
        }
    }
}
