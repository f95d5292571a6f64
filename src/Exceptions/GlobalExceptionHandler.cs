/*
 * Exception capture starts only when the constructor runs, since that is where it subscribes to
 * the application's dispatcher, the current app domain and the task scheduler. Each handler logs
 * its exception; the dispatcher handler also flushes, shows and absorbs it.
 */
using System.Windows;
using System.Windows.Threading;
using NLog;

namespace MightyViewer.Exceptions
{
    /// <summary>
    /// Logs the exceptions nothing else caught: those of the dispatcher, which are also shown and
    /// marked handled, of the app domain and of unobserved tasks.
    /// </summary>
    public class GlobalExceptionHandler
    {
        private readonly ILogger _logger;

        public GlobalExceptionHandler(Application application, ILogger logger)
        {
            _logger = logger;
            application.DispatcherUnhandledException += OnDispatcherUnhandledException;
            // ExceptionObject need not be an Exception; then the cast gives null and only the
            // message is logged.
            AppDomain.CurrentDomain.UnhandledException += (_, e) =>
                _logger.Fatal(e.ExceptionObject as Exception, "Unhandled exception in the app domain");
            TaskScheduler.UnobservedTaskException += (_, e) =>
            {
                _logger.Error(e.Exception, "Unobserved task exception");
                e.SetObserved();
            };
        }

        public void ShowExceptionWindow(Exception exception, string title)
        {
            MessageBox.Show(exception.Message, title, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            _logger.Error(e.Exception, "Unhandled exception on the dispatcher");
            // Flushing before the modal box writes the entry out while the box blocks this thread.
            LogManager.Flush();
            ShowExceptionWindow(e.Exception, "MightyViewer Error");
            // Marking it handled stops the dispatcher from ending the application.
            e.Handled = true;
        }
    }
}
