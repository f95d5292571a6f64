/*
 * Keeps a DynamicData cache of station models keyed by Id and fills it from the repository at
 * construction. Every add, update and removal goes to the repository before the cache changes. A
 * second, internal subscription attaches a handler to each cached model's data, so that any
 * property change writes the station back. The handler is detached when the model leaves.
 * Consumers subscribe to the exposed change stream; its first emission holds the models already
 * cached.
 */
using System.ComponentModel;
using System.Reactive.Disposables;
using DynamicData;
using MightyViewer.Data;
using MightyViewer.Log;
using MightyViewer.Models;
using MightyViewer.Persistence;

namespace MightyViewer.Services
{
    public interface IStationsService
    {
        IObservable<IChangeSet<StationModel, int>> ObservableStationModels { get; }

        bool TryGetStation(int id, out StationModel model);

        void AddStation(Station station);

        void UpdateStation(Station station);

        void RemoveStation(int id);

        void RemoveAll();
    }

    /// <summary>
    /// Holds a model for every stored station; a change of a station's data is stored at once,
    /// and a model that leaves the cache is disposed, which drops its connection.
    /// </summary>
    public class StationsService : IStationsService
    {
        private readonly IStationsRepository _repository;
        private readonly IAppLogger _localLogger;
        /// <summary>
        /// Keyed by StationModel.Id, so AddOrUpdate with an Id that is already present replaces the
        /// old model instead of adding a second one.
        /// </summary>
        private readonly SourceCache<StationModel, int> _stationsCache = new(sm => sm.Id);

        public StationsService(IStationsRepository repository, ILoggerFactory loggerFactory)
        {
            _repository = repository;
            _localLogger = loggerFactory.GetLogger(nameof(StationsService));
            // Loaded before any subscription exists. The Connect calls below still see these
            // models because Connect emits the cache's current contents first.
            _stationsCache.AddOrUpdate(repository.GetAll().Select(station => new StationModel(station)));
            ObservableStationModels = _stationsCache.Connect();
            // SubscribeMany runs StoreChanges for each model as it enters and disposes the result
            // when the model is removed or replaced. The empty Subscribe keeps this pipeline
            // running.
            _stationsCache.Connect()
                .SubscribeMany(StoreChanges)
                .DisposeMany()
                .Subscribe();
        }

        public IObservable<IChangeSet<StationModel, int>> ObservableStationModels { get; }

        public bool TryGetStation(int id, out StationModel model)
        {
            // An absent Id gives false and a null model.
            var lookup = _stationsCache.Lookup(id);
            model = lookup.HasValue ? lookup.Value : null;
            return lookup.HasValue;
        }

        public void AddStation(Station station)
        {
            // Repository first, cache second: if Add throws, the cache is left unchanged.
            _repository.Add(station);
            _localLogger.Trace($"Adding station: {station.ToTrace()}");
            _stationsCache.AddOrUpdate(new StationModel(station));
        }

        /// <summary>
        /// The model of that Id is replaced, so the new host and port are connected.
        /// </summary>
        public void UpdateStation(Station station)
        {
            _repository.Update(station);
            _localLogger.Trace($"Updating station: {station.ToTrace()}");
            _stationsCache.AddOrUpdate(new StationModel(station));
        }

        public void RemoveStation(int id)
        {
            // Same order as adding: the cache drops the model only after the repository removal
            // returns.
            _repository.Remove(id);
            _localLogger.Trace($"Removing station with id: {id}");
            _stationsCache.RemoveKey(id);
        }

        public void RemoveAll()
        {
            _repository.RemoveAll();
            _localLogger.Trace("Removing all stations");
            _stationsCache.Clear();
        }

        private IDisposable StoreChanges(StationModel model)
        {
            // Every property change writes the whole station, so three changes in a row cause
            // three repository updates.
            PropertyChangedEventHandler handler = (_, _) => _repository.Update(model.Data);
            model.Data.PropertyChanged += handler;
            // Detaches the handler. Without this, the data of a removed model would keep writing
            // to the repository.
            return Disposable.Create(() => model.Data.PropertyChanged -= handler);
        }
    }
}
