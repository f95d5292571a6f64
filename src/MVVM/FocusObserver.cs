/*
 * Defines an attached boolean property whose change callback switches low-level hooks on a
 * RemoteDesktopControl. Setting it true registers the hooks and then gives the control keyboard
 * focus. Setting it false unregisters them. WPF calls the callback only when the value actually
 * changes, so setting the same value twice does not register again. On any other element the value
 * is stored and nothing else happens.
 */
using System.Windows;
using System.Windows.Input;
using GlavSoft.RemoteCoreSDK.Viewer.WPF;

namespace MightyViewer.MVVM
{
    public static class FocusObserver
    {
        #region IsLowLevelHooksRegistered

        public static readonly DependencyProperty IsLowLevelHooksRegisteredProperty
            = DependencyProperty.RegisterAttached("IsLowLevelHooksRegistered",
                typeof(bool),
                typeof(FocusObserver),
                new FrameworkPropertyMetadata(OnIsLowLevelHooksRegisteredChanged));

        public static bool GetIsLowLevelHooksRegistered(FrameworkElement frameworkElement)
            => (bool)frameworkElement.GetValue(IsLowLevelHooksRegisteredProperty);

        public static void SetIsLowLevelHooksRegistered(FrameworkElement frameworkElement, bool observe)
            => frameworkElement.SetValue(IsLowLevelHooksRegisteredProperty, observe);

        private static void OnIsLowLevelHooksRegisteredChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs e)
        {
            if (dependencyObject is not RemoteDesktopControl rdc) return;

            if ((bool)e.NewValue)
            {
                rdc.RegisterLowLevelHooks();
                // Focus is taken only when the hooks are turned on; clearing the property leaves
                // focus where it is.
                Keyboard.Focus(rdc);
            }
            else
            {
                rdc.UnregisterLowLevelHooks();
            }
        }

        #endregion
    }
}
