/*
 * Creates a new named logger on each call. Each one is backed by the NLog logger of that name and
 * shares the one settings repository that decides whether trace lines are written.
 */
using MightyViewer.Data;
using MightyViewer.Persistence;

namespace MightyViewer.Log
{
    public interface ILoggerFactory
    {
        IAppLogger GetLogger(string name);
    }

    public class LoggerFactory : ILoggerFactory
    {
        private readonly ISingleEntryRepository<AppSettings> _appSettingsRepository;

        public LoggerFactory(ISingleEntryRepository<AppSettings> appSettingsRepository)
        {
            _appSettingsRepository = appSettingsRepository;
        }

        public IAppLogger GetLogger(string name)
        {
            return new AppLogger(NLog.LogManager.GetLogger(name), _appSettingsRepository);
        }
    }
}
