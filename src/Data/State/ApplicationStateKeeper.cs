/*
 * Keeps the desktops screen state as a cached single entry. StartKeeper reloads it from the
 * repository, and CurrentState loads it lazily when nothing is cached. BackupState writes the
 * current object back, and ResetCache drops the reference so the next read reloads it.
 */
using MightyViewer.Persistence;

namespace MightyViewer.Data.State
{
    public interface IApplicationStateKeeper
    {
        ApplicationState CurrentState { get; }

        void StartKeeper();

        void BackupState();

        void ResetCache();
    }

    public class ApplicationStateKeeper : IApplicationStateKeeper
    {
        private readonly ISingleEntryRepository<ApplicationState> _repository;
        private ApplicationState _currentState;

        public ApplicationStateKeeper(ISingleEntryRepository<ApplicationState> repository)
        {
            _repository = repository;
        }

        /// <summary>
        /// Read before StartKeeper or after ResetCache, the state is loaded from the database.
        /// </summary>
        public ApplicationState CurrentState => _currentState ??= _repository.GetData(true);

        public void StartKeeper()
        {
            // A forced read, so any instance already cached inside the repository is replaced by
            // what is stored.
            _currentState = _repository.GetData(true);
        }

        public void BackupState()
        {
            _repository.UpdateData(CurrentState);
        }

        public void ResetCache()
        {
            _currentState = null;
        }
    }
}
