/*
 * Wraps a region navigation request in a command: each time it runs, it asks the manager to
 * navigate the named region to the target.
 */
using Prism.Commands;
using Prism.Regions;

namespace MightyViewer.Services
{
    public static class Helper
    {
        public static DelegateCommand CreateNavigateCommand(IRegionManager regionManager, string regionName, Uri target,
            NavigationParameters parameters = null)
        {
            return new DelegateCommand(() => regionManager.RequestNavigate(regionName, target, parameters));
        }
    }
}
