/*
 * Routes three global exception sources to the log. Dispatcher exceptions are logged and marked
 * handled so the UI keeps running. Unobserved task exceptions are logged and marked observed. An
 * unhandled AppDomain exception is logged, then the app's shutdown action is invoked. Wire needs
 * Application.Current to exist.
 */
using System.Windows;

namespace TvWeatherClock.Services;

internal sealed class AppUnhandledExceptionLogger
{
    private readonly LogService _log;
    private readonly Action _shutdown;

    public AppUnhandledExceptionLogger(LogService log, Action shutdown)
    {
        _log = log;
        _shutdown = shutdown;
    }

    public void Wire()
    {
        AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += OnUnobservedTaskException;
        Application.Current.DispatcherUnhandledException += OnDispatcherUnhandledException;
    }

    private void OnDispatcherUnhandledException(
        object sender,
        System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
    {
        _log.Error("Unhandled dispatcher exception.", e.Exception);
        e.Handled = true;
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        // ExceptionObject need not be an Exception, in which case null is passed to the log.
        var exception = e.ExceptionObject as Exception;
        _log.Error("Unhandled application exception.", exception);
        _shutdown();
    }

    private void OnUnobservedTaskException(
        object? sender,
        System.Threading.Tasks.UnobservedTaskExceptionEventArgs e)
    {
        _log.Error("Unobserved task exception.", e.Exception);
        e.SetObserved();
    }
}
