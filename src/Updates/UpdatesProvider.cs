/*
 * Checks for a newer release. It reads the settings, downloads a manifest with one shared HTTP
 * client, parses it and compares versions. Every outcome is returned as an UpdatesResult status
 * rather than thrown.
 */
using System.Net.Http;
using System.Text.Json;
using MightyViewer.Data;
using MightyViewer.Data.State;
using MightyViewer.Persistence;

namespace MightyViewer.Updates
{
    public interface IUpdatesProvider
    {
        Task<UpdatesResult> GetUpdatesInfo(bool force);
    }

    public enum UpdatesResultStatus
    {
        /// <summary>
        /// Covers both a check skipped by the settings and a failed download; only the latter
        /// carries an Error text.
        /// </summary>
        NoData,
        NoUpdates,
        HasUpdates,
        Error
    }

    public record UpdateVersionInfo(string Version, string PrintableName);

    public record UpdatesResult(UpdatesResultStatus Status, UpdateVersionInfo NextVersionInfo = null, string Error = null);

    /// <summary>
    /// Reads the update manifest at the UpdatesUrl setting, a JSON object such as
    /// {"Version":"1.2.4","Name":"MightyViewer 1.2.4"}, and compares its version with the running one.
    /// </summary>
    public class UpdatesProvider : IUpdatesProvider
    {
        /// <summary>
        /// One static client serves all instances, with a 15-second timeout. A timed-out request
        /// surfaces as TaskCanceledException, which is caught below.
        /// </summary>
        private static readonly HttpClient HttpClient = new() { Timeout = TimeSpan.FromSeconds(15) };
        private readonly ISingleEntryRepository<AppSettings> _appSettingsRepository;
        private readonly IVersionsInfoProvider _versionsInfoProvider;

        public UpdatesProvider(ISingleEntryRepository<AppSettings> appSettingsRepository, IVersionsInfoProvider versionsInfoProvider)
        {
            _appSettingsRepository = appSettingsRepository;
            _versionsInfoProvider = versionsInfoProvider;
        }

        /// <summary>
        /// Without force, nothing is asked while automatic checks are off.
        /// </summary>
        public async Task<UpdatesResult> GetUpdatesInfo(bool force)
        {
            var updatingData = _appSettingsRepository.GetData().UpdatingData;
            if (!force && !updatingData.IsAutoCheckEnabled)
            {
                return new UpdatesResult(UpdatesResultStatus.NoData);
            }

            string manifest;
            try
            {
                manifest = await HttpClient.GetStringAsync(updatingData.UpdatesUrl);
            }
            catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
            {
                // Network failures and timeouts give NoData rather than Error, so callers can tell
                // an unreachable server from a bad manifest.
                return new UpdatesResult(UpdatesResultStatus.NoData, Error: e.Message);
            }

            try
            {
                var next = JsonSerializer.Deserialize<Manifest>(manifest);
                // Version.Parse needs two to four numeric parts: "1.2.4" parses, while
                // "1.2.4-beta" throws and lands in the Error branch.
                var current = Version.Parse(_versionsInfoProvider.GetVersionsInfo().Current.VersionCompact);
                // Example: manifest 1.2.4 against a running 1.2.3 gives HasUpdates, and an equal
                // or older version gives NoUpdates. Missing parts compare as lower, so 1.2 counts
                // as older than 1.2.0.
                return Version.Parse(next.Version) > current
                    ? new UpdatesResult(UpdatesResultStatus.HasUpdates, new UpdateVersionInfo(next.Version, next.Name))
                    : new UpdatesResult(UpdatesResultStatus.NoUpdates);
            }
            catch (Exception e)
            {
                // Also catches a manifest body of JSON null, because next is then null and reading
                // next.Version throws.
                return new UpdatesResult(UpdatesResultStatus.Error, Error: e.Message);
            }
        }

        /// <summary>
        /// Property names must match the JSON keys exactly, since the default serializer options
        /// are case-sensitive.
        /// </summary>
        private record Manifest(string Version, string Name);
    }
}
