using System.Collections.Specialized;
using System.Windows;
using Prism.Regions;

namespace MightyViewer.Utils
{
    /// <summary>
    /// Disposes a view that leaves its region, and its DataContext, where they are IDisposable.
    /// </summary>
    public class DisposeClosedViewsBehavior : RegionBehavior
    {
        protected override void OnAttach()
        {
            Region.Views.CollectionChanged += OnViewsCollectionChanged;
        }

        private static void OnViewsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action != NotifyCollectionChangedAction.Remove) return;
            foreach (var view in e.OldItems)
            {
                (view as IDisposable)?.Dispose();
                ((view as FrameworkElement)?.DataContext as IDisposable)?.Dispose();
            }
        }
    }
}
