/*
 * Logger wrapper that sends messages to an NLog logger and lets trace lines through only in
 * diagnostic mode or when they are forced.
 */
using MightyViewer.Data;
using MightyViewer.Persistence;

namespace MightyViewer.Log
{
    public interface IAppLogger
    {
        void Info(string message, bool forcedLog = false);

        void Error(string message, Exception exception = null);

        void Trace(string message, bool forcedLog = false);

        bool IsAppTraceEnabled();
    }

    /// <summary>
    /// Writes through an NLog logger; trace lines go out only in diagnostic mode or when forced,
    /// the other levels always.
    /// </summary>
    public class AppLogger : IAppLogger
    {
        private readonly NLog.ILogger _logger;
        private readonly ISingleEntryRepository<AppSettings> _appSettingsRepository;

        public AppLogger(NLog.ILogger logger, ISingleEntryRepository<AppSettings> appSettingsRepository)
        {
            _logger = logger;
            _appSettingsRepository = appSettingsRepository;
        }

        public void Info(string message, bool forcedLog = false) => _logger.Info(message);

        /// <summary>
        /// Arguments are passed in NLog's order, with the exception before the message.
        /// </summary>
        public void Error(string message, Exception exception = null) => _logger.Error(exception, message);

        public void Trace(string message, bool forcedLog = false)
        {
            // The setting is read from the repository on every call, so turning diagnostic mode on
            // or off takes effect at the next trace line without recreating any logger.
            if (forcedLog || IsAppTraceEnabled())
            {
                _logger.Trace(message);
            }
        }

        public bool IsAppTraceEnabled() => _appSettingsRepository.GetData().IsDiagnosticModeEnabled;
    }
}
