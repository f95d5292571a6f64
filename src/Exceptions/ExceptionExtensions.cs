/*
 * Lets background code rethrow an exception on the WPF UI thread; the call returns before the
 * throw happens.
 */
using System;
using System.Runtime.ExceptionServices;

namespace MightyViewer.Exceptions
{
    static class ExceptionExtensions
    {
        public static void ThrowOnDispatcher(this Exception exc)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action( () =>
            {
                // Capture keeps the original stack trace instead of resetting it at this throw.
                ExceptionDispatchInfo.Capture(exc).Throw();
            }));
        }
    }
}
