/*
 * Decorates a Prism region manager. Region lookups pass straight through. Both navigation
 * overloads end in one method, which first checks the licence, may swap the target, and then
 * forwards the request inside a try block.
 */
using MightyViewer.License;
using MightyViewer.Log;
using Prism.Regions;

namespace MightyViewer.Services
{
    /// <summary>
    /// Passes navigation on to the wrapped manager; while the licence is restricted every target
    /// but the settings goes to the stub view. A failed navigation is logged, not thrown.
    /// </summary>
    public class SafeRegionManager : IRegionManager
    {
        /// <summary>
        /// Compared with the target's OriginalString, so only a relative Uri with exactly this text
        /// gets past a restricted licence. For example, "SettingsRegion?x=1" is replaced.
        /// </summary>
        private const string SettingsTarget = "SettingsRegion";
        private const string RestrictedTarget = "NotRegisteredStubView";
        private readonly IRegionManager _regionManager;
        private readonly ILicenseService _licenseService;
        private readonly IAppLogger _localLogger;

        public SafeRegionManager(IRegionManager regionManager, ILicenseService licenseService, ILoggerFactory loggerFactory)
        {
            _regionManager = regionManager;
            _licenseService = licenseService;
            _localLogger = loggerFactory.GetLogger(nameof(SafeRegionManager));
        }

        public IRegionCollection Regions => _regionManager.Regions;

        public void RequestNavigate(string regionName, string target, NavigationParameters navigationParameters = null)
        {
            // The Uri is built here, outside the try block below, so a string that is not a valid
            // relative Uri, such as an absolute address, throws to the caller instead of being
            // logged.
            RequestNavigate(regionName, new Uri(target, UriKind.Relative), navigationParameters);
        }

        public void RequestNavigate(string regionName, Uri target, NavigationParameters navigationParameters)
        {
            try
            {
                // The licence is read on every request, so a change of licence takes effect on the
                // next navigation.
                if (_licenseService.LicenseInfo.IsRestricted && target.OriginalString != SettingsTarget)
                {
                    _localLogger.Info($"The license is restricted: {target} is replaced with {RestrictedTarget}");
                    target = new Uri(RestrictedTarget, UriKind.Relative);
                }

                _regionManager.RequestNavigate(regionName, target, navigationParameters);
            }
            catch (Exception e)
            {
                // Any exception ends here, including one from the licence lookup. If the swap
                // already happened, the logged target is the stub view.
                _localLogger.Error($"Navigation of {regionName} to {target} failed: {e.Message}", e);
            }
        }
    }
}
