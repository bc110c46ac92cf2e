/*
 * Tears the application down once. It cancels the shared shutdown token and saves the main window
 * placement. It then disposes or stops the system event hooks, the clock, the weather controller,
 * the tray and the HTTP client before logging the exit. The single-instance lock and the token
 * source are released in a finally block, so they are let go even if an earlier step throws.
 */
using System;
using System.Net.Http;
using System.Threading;

namespace TvWeatherClock.Services
{
    public sealed class AppShutdownController
    {
        private readonly CancellationTokenSource _shutdownCts;
        private readonly HttpClient _httpClient;
        private readonly LogService _log;
        private readonly ClockService _clockService;
        private readonly AppWeatherController _weatherController;
        private readonly AppSystemEventController _systemEventController;
        private readonly MainClockWindow _mainWindow;
        private readonly Func<AppTrayController?> _getTrayController;
        private readonly AppSingleInstanceController _singleInstanceController;
        private bool _hasShutdown;

        public AppShutdownController(
            CancellationTokenSource shutdownCts,
            HttpClient httpClient,
            LogService log,
            ClockService clockService,
            AppWeatherController weatherController,
            AppSystemEventController systemEventController,
            MainClockWindow mainWindow,
            Func<AppTrayController?> getTrayController,
            AppSingleInstanceController singleInstanceController)
        {
            _shutdownCts = shutdownCts;
            _httpClient = httpClient;
            _log = log;
            _clockService = clockService;
            _weatherController = weatherController;
            _systemEventController = systemEventController;
            _mainWindow = mainWindow;
            _getTrayController = getTrayController;
            _singleInstanceController = singleInstanceController;
        }

        public void Run()
        {
            // The flag is set before any step runs, so a second call returns at once even if the
            // first one threw partway.
            if (_hasShutdown)
            {
                return;
            }

            _hasShutdown = true;
            try
            {
                // Cancelling first lets work that observes the token stop before the objects it
                // uses are disposed.
                _shutdownCts.Cancel();
                _mainWindow.SavePlacement();
                _systemEventController.Dispose();
                _clockService.Stop();
                _weatherController.Dispose();
                _getTrayController()?.Dispose();
                _httpClient.Dispose();
                _log.Info("Application exited.");
            }
            finally
            {
                // Releasing the mutex lets a new instance start. Any exception from the try block
                // still propagates after these two calls.
                _singleInstanceController.Dispose();
                _shutdownCts.Dispose();
            }
        }
    }
}
